using UnityEngine;

[RequireComponent(typeof(CountableObject))]
public class DreamGlassesFragmentController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // After 3 fragments are handed in, the world fragment hides for good.
        if (PseudoSingleton<Helpers>.instance.FindCountableData(GetComponent<CountableObject>().countableName)
                .numberGiven >= 3)
        {
            gameObject.SetActive(false);
        }
    }
}
