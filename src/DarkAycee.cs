/*
 * Enemy type with no members of its own; all behaviour comes from EnemyController.
 */
using UnityEngine;

public class DarkAycee : EnemyController {
    
}
