/*
 * A singleton-style component with no members of its own; everything comes from
 * PseudoSingleton<MusicController>.
 */
using UnityEngine;

public class MusicController : PseudoSingleton<MusicController>
{
}
