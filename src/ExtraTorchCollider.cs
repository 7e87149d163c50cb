/*
 * Lights the linked torch when something hits this extra collider while the torch is out. An
 * object on layer 11 needs an Atributes firePossibility above 60, while a player melee attack
 * collider needs only a value above 0. Objects without Atributes never light it.
 */
using UnityEngine;

public class ExtraTorchCollider : MonoBehaviour
{
    public Torch myTorch;

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // A lit torch ignores all hits.
        if (myTorch.lit)
            return;

        if (collision.gameObject.layer == 11)
        {
            if (collision.transform.GetComponent<Atributes>() != null)
            {
                if (collision.transform.GetComponent<Atributes>().firePossibility > 60)
                {
                    if (!myTorch.lit)
                    {
                        myTorch.SetTorchLit(true);
                    }
                }
            }
        }

        if (collision.gameObject.GetComponent<PlayerMeleeAttackCollider>() != null)
        {
            if (collision.transform.GetComponent<Atributes>() != null)
            {
                if (collision.transform.GetComponent<Atributes>().firePossibility > 0)
                {
                    if (!myTorch.lit)
                    {
                        myTorch.SetTorchLit(true);
                    }
                }
            }
        }
    }
}
