using UnityEngine;
using XInputDotNetPure;
using UserControllers;
using Rewired;

/// <summary>
/// Empty singleton, kept so the type exists in scenes that reference it.
/// </summary>
public class NintendoConnectionManager : PseudoSingleton <NintendoConnectionManager>
{

}
