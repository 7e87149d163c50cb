/*
 * Serializable data that links an area to a neighbouring region in one axis direction.
 */
using System;

[Serializable]
public class AreaConnection
{
    public string nextRegionName;
    public AxisDirections direction;
}
