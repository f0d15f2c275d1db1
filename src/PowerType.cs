/*
 * Defines six named values, numbered zero to five in declaration order.
 */
using UnityEngine;


public enum PowerType
{
    Eye,
    Bird,
    Cheetah,
    Immune,
    Teleportation,
    Ghost
}
