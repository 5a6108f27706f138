/*
 * Attribute carrying a display label string for a serialized field.
 */
using UnityEngine;
public class CustomLabelAttribute : PropertyAttribute
{
    public string name;
    public CustomLabelAttribute(string name)
    {
        this.name = name;
    }
}
