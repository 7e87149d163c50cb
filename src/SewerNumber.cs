/*
 * Holds a sprite array; its Start and Update bodies are empty.
 */
using UnityEngine;

public class SewerNumber : MonoBehaviour
{
  
    public Sprite[] spriteNumbers;

    void Start()
    {
        
    }


    void Update()
    {
        
    }
}
