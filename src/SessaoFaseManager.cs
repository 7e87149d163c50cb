/*
 * Tracks the level sections under this object and answers which section contains a point. Start
 * stores the SessaoFase of each direct child in child order. A point belongs to a section when a
 * linecast from the section's origin to the point hits no collider on layer 13, and the first
 * match in child order wins.
 */
using UnityEngine;

public class SessaoFaseManager : PseudoSingleton<SessaoFaseManager>
{
    SessaoFase[] mySections;
    public void Start()
    {
        mySections = new SessaoFase[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            mySections[i] = transform.GetChild(i).GetComponent<SessaoFase>();
        }
    }

    public void DisableAllSections()
    {
        foreach (var mySection in mySections)
        {
            mySection.gameObject.SetActive(false);
        }
    }

    public SessaoFase GetCurrentSection()
    {
        return GetPointSection(CameraSystem.instance.myPosition);
    }

    public SessaoFase GetPointSection(Vector3 point)
    {
        for (int i = 0; i < mySections.Length; i++)
        {
            if (Physics2D.Linecast(mySections[i].transform.position, point, (1 << 13)).collider == null)
            {
                return mySections[i];
            }
        }
        // When no section has a clear line, the first child's section is returned rather than
        // null.
        return mySections[0];
    }

    public bool PointIsInsideActiveSection(Vector3 point)
    {
        // Same test, limited to active sections, returning false instead of a fallback.
        for (int i = 0; i < mySections.Length;i++)
        {
            if (mySections[i].gameObject.activeSelf)
            {
                if (Physics2D.Linecast(mySections[i].transform.position, point, (1 << 13)).collider == null)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
