using UnityEngine;
using XInputDotNetPure;
using UserControllers;
using Rewired;

/// <summary>
/// Empty singleton with no behaviour of its own.
/// </summary>
public class NintendoSwitchControllerManager : PseudoSingleton<NintendoSwitchControllerManager> 
{
	
}
