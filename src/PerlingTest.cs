using UnityEngine;

/// <summary>
/// Holds tuning fields only; Start and Update do nothing.
/// </summary>
public class PerlingTest : MonoBehaviour {
    public float Dist = 1f;
    public int Nodes = 32;
    public float TimeScaleX = 1f;
    public float TimeScaleY = 1f;
    public bool Reset = true;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
    }
}
