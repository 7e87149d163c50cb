using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grants the player a blueprint for every craftable weapon, item, chip and cog. Names are gathered
/// from the four databases, and each one passing ValidBlueprint becomes "&lt;name&gt;Blueprint". It
/// is added once, only when the player holds zero of it.
/// </summary>
public class UnlockBlueprintsCheat : CheatButton
{
    public override void ActivateCheat()
    {
        base.ActivateCheat();
        List<string> validBlueprints = new List<string>();

        foreach (WeaponObject w in PseudoSingleton<Lists>.instance.weaponDatabase.weaponList)
            if (ValidBlueprint(w.itemName))
                validBlueprints.Add(w.itemName);

        foreach (ItemObject i in PseudoSingleton<Lists>.instance.itemDatabase.itemList)
            if (ValidBlueprint(i.itemName))
                validBlueprints.Add(i.itemName);

        foreach (ChipObject c in PseudoSingleton<Lists>.instance.chipDatabase.chipList)
            if (ValidBlueprint(c.itemName))
                validBlueprints.Add(c.itemName);

        foreach (CogObject c in PseudoSingleton<Lists>.instance.cogsDatabase.cogList)
            if (ValidBlueprint(c.itemName))
                validBlueprints.Add(c.itemName);

        foreach (string b in validBlueprints)
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(b + "Blueprint") == 0)
                PseudoSingleton<Helpers>.instance.AddPlayerItem(b + "Blueprint", 1, false, false);
    }

    public bool ValidBlueprint(string itemName)
    {
        // Every name is looked up through GetItemObject, whichever database it came from.
        if (PseudoSingleton<Helpers>.instance.GetItemObject(itemName).cantBeCrafted)
            return false;

        // A name counts as craftable when any of the four recipe lines has a non-zero length. A
        // recipe with all lines empty is rejected.
        if (PseudoSingleton<Helpers>.instance.GetItemObject(itemName).myRecipe.line1.Length != 0 || PseudoSingleton<Helpers>.instance.GetItemObject(itemName).myRecipe.line2.Length != 0 || PseudoSingleton<Helpers>.instance.GetItemObject(itemName).myRecipe.line3.Length != 0 || PseudoSingleton<Helpers>.instance.GetItemObject(itemName).myRecipe.line4.Length != 0)
            return true;

        return false;
    }
}
