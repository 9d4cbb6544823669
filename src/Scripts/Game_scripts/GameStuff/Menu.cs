/*
 * Serializable menu data: name, pose, colour, and prevMenuID defaulting to -1.
 */
using UnityEngine;

[System.Serializable]
public class Menu
{
    public string name;
    public Vector3 position;
    public Quaternion rotation;
    public Color color;
    public int prevMenuID = -1;
}
