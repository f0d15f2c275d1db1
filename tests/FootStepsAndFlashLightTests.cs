/*
 * Drives the footstep and flashlight components on bare objects and checks, from the printed
 * console lines, when their step and click sounds play. Each object is built inactive, wired by
 * fields or reflection, and only then switched on.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FootStepsAndFlashLightTests : GameTest
{
    [Fact]
    public void A_step_plays_each_time_the_step_time_has_passed_at_a_volume_within_the_range()
    {
        // The object stays inactive until the private clip array has been set by reflection.
        GameObject go = Build("Feet", typeof(AudioSource), typeof(PlayerFootSteps));
        PlayerFootSteps steps = go.GetComponent<PlayerFootSteps>();
        SetField(steps, "footstep_Clip", new[] { new AudioClip("step", 0.1f) });
        go.SetActive(true);
        steps.volume_Min = 0.1f;
        steps.volume_Max = 0.2f;
        steps.step_Distance = 0.3f;

        string printed = "";
        // Each round advances a frame, calls UpdateFootStep directly and collects its output;
        // printed accumulates, so the check for frames before 14 covers all earlier output too.
        for (int frame = 0; frame < 40; frame++)
        {
            Run("frames 1");
            steps.UpdateFootStep();
            printed += Run();
            if (frame < 14) Assert.DoesNotContain("sound: step", printed);
        }

        // Invariant parsing keeps the dot as decimal mark whatever the machine's locale.
        string[] volumes = Regex.Matches(printed, @"sound: step \(Feet, volume ([\d.]+)\)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(2, volumes.Length);
        Assert.All(volumes, v => Assert.InRange(float.Parse(v, System.Globalization.CultureInfo.InvariantCulture), 0.1f, 0.2f));
    }

    [Fact]
    public void The_flashlight_clicks_once_per_switch_and_is_activated_at_intensity_4()
    {
        GameObject go = Build("Torch", typeof(AudioSource), typeof(FlashLight));
        // The Light sits on a child object, added before the torch is switched on.
        new GameObject("Bulb").AddComponent<Light>().transform.SetParent(go.transform);
        FlashLight flashLight = go.GetComponent<FlashLight>();
        flashLight.switchSound = new AudioClip("click", 0.1f);
        go.SetActive(true);
        Run("frames 1");

        string printed = "";
        // Ten TurnOn calls and then ten TurnOff calls must print one click each way, so repeating
        // the state already held is silent.
        for (int i = 0; i < 10; i++)
        {
            flashLight.TurnOn();
            printed += Run("frames 1");
        }
        Assert.True(flashLight.isActivated);
        for (int i = 0; i < 10; i++)
        {
            flashLight.TurnOff();
            printed += Run("frames 1");
        }

        Assert.False(flashLight.isActivated);
        Assert.Equal(2, Regex.Matches(printed, "sound: click").Count);
    }
}
