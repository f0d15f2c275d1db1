/*
 * Tiles a levelSize by levelSize square with random grid prefabs spaced 2 × gridSize apart; with
 * gridSize 10, i 1 and j 2 sit at x 40, z 20.
 */
using UnityEngine;
using Mirror;

public class ProceduralScene : MonoBehaviour {
    public GameObject[] grids;
    public int levelSize;
    public float gridSize = 10f;


    void Start() {
        for (int i = 0; i < levelSize; i++) {
            for (int j = 0; j < levelSize; j++) {
                Instantiate(grids[Random.Range(0, grids.Length)], new Vector3(j * 2 * gridSize, 0, i * 2 * gridSize), Quaternion.identity);

            }
        }
    }
}
