using System;

/// <summary>
/// Labels and boxes that the editor draws for fields; here they only carry their text.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class HowinInspectorLabelAttribute : Attribute
{
    public string label;

    public HowinInspectorLabelAttribute(string label)
    {
        this.label = label;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class HowinInspectorBoxStartAttribute : Attribute
{
    public bool isBox;

    public HowinInspectorBoxStartAttribute(bool isBox)
    {
        this.isBox = isBox;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class HowinInspectorBoxEndAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class DortanorInspectorLabelAttribute : Attribute
{
    public string label;

    public DortanorInspectorLabelAttribute(string label)
    {
        this.label = label;
    }
}
