/*
 * Derives from PseudoSingleton, with itself as the type argument, and adds no members of its own.
 */
using UnityEngine;

public class BuddhaBossController : PseudoSingleton<BuddhaBossController>
{

}
