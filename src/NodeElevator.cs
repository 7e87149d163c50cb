/*
 * Serializable target of an elevator or hole, giving the destination area graph, the node and a
 * downward flag.
 */
using System;

[Serializable]
public class NodeElevator
{
    public string targetAreaGraph;
    public string targetNodeName;
    public bool downElevator;
    public bool isHole;
}
