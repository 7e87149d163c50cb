/*
 * Empty PseudoSingleton subclass that declares no members of its own.
 */
using UnityEngine;
using XInputDotNetPure;

public class NintendoConnectionManager : PseudoSingleton <NintendoConnectionManager>
{

}
