/*
 * Shared registry of dog controllers, plus the chosenLastDog flag that TakeDogCoroutine reads
 * after its popup closes.
 */
using System.Collections.Generic;
using UnityEngine;

//TakeDogsList
public class TakeDogsList : PseudoSingleton<TakeDogsList>
{
    //Variables
    public List<TakeDogController> dogs;
    public bool chosenLastDog;
}
