/*
 * Looks up which serialized group of elevated grounds contains a given ground. GetGroup checks
 * groups in array order and returns the first one whose list holds the ground. It returns null for
 * a null ground or one in no group.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public class PlatformList
{
    public List<ElevatedGround> grounds;
}

public class PlatformGroups : PseudoSingleton<PlatformGroups>
{
    public PlatformList[] groups;

    public PlatformList GetGroup(ElevatedGround targetGround)
    {
        if (targetGround == null)
        {
            return null;
        }
        foreach (PlatformList item in this.groups)
            if (item.grounds.Contains(targetGround))
            {
                return item;
            }
        return null;
    }
}
