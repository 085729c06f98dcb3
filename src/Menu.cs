using UnityEngine;

[System.Serializable]
public class Menu
{
    public string name;
    public Vector3 position;
    public Quaternion rotation;
    public Color color;
    // -1 marks a menu with no parent.
    public int prevMenuID = -1;
}
