/*
 * Drives one buff icon in the HUD, for one player and one buff type. ShowBuff hides this icon when
 * another active icon of the same player already shows that type. Otherwise it picks the sprite
 * and may take one second off a timed buff, removing the buff once it drops below zero. It then
 * shows either the combined seconds or the uses out of the total across all active buffs of that
 * type, tinted as they run low. ShowBuff returns false only after removing an expired buff.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BuffIconController : MonoBehaviour
{
    public Image buffImage;
    public FText buffText;

    /// <summary>
    /// Both fields are set on each ShowBuff call and read by other icons when they check for
    /// duplicates.
    /// </summary>
    public int currentPlayer;
    public PlayerBuffTypes buffType;

    /// <summary>
    /// Walks the list in order and stops at the first active buff of currentBuff's type. It returns
    /// true only if that buff is currentBuff itself; if there is no match, it returns false.
    /// </summary>
    public bool ImTheFirstBuff(PlayerBuffs currentBuff, List<PlayerBuffs> buffList)
    {
        foreach (PlayerBuffs i in buffList)
        {
            if (i.buffType == currentBuff.buffType && i.active)
            {
                if (i == currentBuff)
                    return true;

                return false;
            }
        }

        return false;
    }

    public bool ShowBuff(PlayerBuffs currentBuff, int playerNum, bool reduceSeconds, bool shake, PlayerBuffTypes typeToShake = PlayerBuffTypes.Attack)
    {
        // Stamina buffs reload the player's stats before display, and again when the buff expires.
        if (currentBuff.buffType == PlayerBuffTypes.Stamina)
        {
            PlayersManager.instance.playerObjects[playerNum].LoadPlayerStats();
        }

        currentPlayer = playerNum;
        buffType = currentBuff.buffType;

        // If another active icon in this player's list already shows this type, this icon hides
        // itself and returns true, so the icon already showing stays the only one. For player
        // numbers other than 0 and 1, no duplicate check is made.
        if (playerNum == 0)
        {
            foreach (BuffIconController globalItem in BuffsInterfaceController.instance.p1BuffIconList)
            {
                if (globalItem != this && globalItem.gameObject.activeInHierarchy && globalItem.currentPlayer == playerNum && globalItem.buffType == buffType)
                {
                    gameObject.SetActive(false);
                    return true;
                }
            }
        }

        if (playerNum == 1)
        {
            foreach (BuffIconController globalItem in BuffsInterfaceController.instance.p2BuffIconList)
            {
                if (globalItem != this && globalItem.gameObject.activeInHierarchy && globalItem.currentPlayer == playerNum && globalItem.buffType == buffType)
                {
                    gameObject.SetActive(false);
                    return true;
                }
            }
        }

        gameObject.SetActive(true);

        // A buff type with no match here leaves the previous sprite in place.
        if (currentBuff.buffType == PlayerBuffTypes.Attack)
        {
            ApplyImage(BuffsInterfaceController.instance.attackBuffIcon);
        }

        if (currentBuff.buffType == PlayerBuffTypes.Defense)
        {
            ApplyImage(BuffsInterfaceController.instance.defenseBuffIcon);
        }

        if (currentBuff.buffType == PlayerBuffTypes.Stamina)
        {
            ApplyImage(BuffsInterfaceController.instance.staminaIcon);
        }

        if (currentBuff.buffType == PlayerBuffTypes.Reload)
        {
            ApplyImage(BuffsInterfaceController.instance.reloadBuffIcon);
        }

        if (currentBuff.buffType == PlayerBuffTypes.Speed)
        {
            ApplyImage(BuffsInterfaceController.instance.speedIcon);
        }

        if (currentBuff.buffType == PlayerBuffTypes.Syringe)
        {
            ApplyImage(BuffsInterfaceController.instance.syringeIcon);
        }

        if (currentBuff.buffType == PlayerBuffTypes.Revive)
        {
            ApplyImage(BuffsInterfaceController.instance.reviveIcon);
        }

        if (currentBuff.usesSeconds)
        {
            // Only currentBuff loses a second per call. Expiry is tested with less than zero, so a
            // buff at 0 is still shown once. For example, 1 becomes 0 and is shown, and the next
            // call gives -1, which removes it.
            if (reduceSeconds)
            {
                if (currentPlayer == 0)
                {
                    currentBuff.remainingSeconds -= 1;
                }
                else
                {
                    currentBuff.remainingSeconds -= 1;
                }

                if (currentBuff.remainingSeconds < 0)
                {
                    if (playerNum == 0)
                    {
                        Helpers.instance.GetPlayerData().p1Buffs.Remove(currentBuff);
                    }
                    if (playerNum == 1)
                    {
                        Helpers.instance.GetPlayerData().p2Buffs.Remove(currentBuff);
                    }

                    if (currentBuff.buffType == PlayerBuffTypes.Stamina)
                    {
                        PlayersManager.instance.playerObjects[playerNum].LoadPlayerStats();
                    }

                    return false;
                }
            }

            // Seconds are summed across all active timed buffs of this type, so stacked buffs show
            // their combined time.
            int seconds = GetAllRemainingSecondsFrom(currentBuff.buffType, playerNum);

            // 5 seconds or less is reddish, 30 or less is orange, and anything more is white.
            if (seconds <= 5)
            {
                ChangeColor(new Color(1, .7f, .6f));
            }
            else if (seconds <= 30)
            {
                ChangeColor(new Color(1, .8f, .6f));
            }
            else
            {
                ChangeColor(Helpers.instance.GetColor(ColorNames.White));
            }

            buffText.text = Helpers.instance.MinutesString(seconds);
            buffText.originalText = "";
            buffText.keepSizeLarge = true;
            buffText.ApplyText(true, true, "", true);
        }
        else
        {
            // The uses totals count every active buff of this type, whether or not it is timed.
            int uses = GetAllRemainingUsesFrom(currentBuff.buffType, playerNum);
            int totalUses = GetAllTotalUsesFrom(currentBuff.buffType, playerNum);

            // Below 20% of total uses is reddish and below 40% is orange. With 10 total uses, 0 to
            // 1 are reddish, 2 to 3 orange, and 4 or more white. With 3 total, the percentage
            // tests never trigger for 1 or 2, so those values are matched directly.
            if (uses < totalUses * .2f || (totalUses == 3 && uses == 1))
            {
                ChangeColor(new Color(1, .6f, .5f));
            }
            else if (uses < totalUses * .4f || (totalUses == 3 && uses == 2))
            {
                ChangeColor(new Color(1, .8f, .6f));
            }
            else
            {
                ChangeColor(Helpers.instance.GetColor(ColorNames.White));
            }

            buffText.text = uses + "/" + totalUses;
            buffText.originalText = "";
            buffText.keepSizeLarge = true;
            buffText.ApplyText(true, true, "", true);
        }

        if (shake)
        {
            // DOKill and the scale reset stop repeated shakes from stacking or drifting. The yoyo
            // goes out to 1.1 and back to 1 over 0.15 seconds.
            if (typeToShake == currentBuff.buffType)
            {
                transform.DOKill();
                transform.localScale = Vector3.one;

                transform.DOScale(1.1f, .075f).SetEase(Ease.InOutCubic).SetLoops(2, LoopType.Yoyo);
            }
        }

        return true;
    }

    public int GetAllRemainingSecondsFrom(PlayerBuffTypes buffType, int playerNum)
    {
        int totalSeconds = 0;

        // The p1 list is the default; only playerNum 1 selects p2, so any other number reads p1.
        List<PlayerBuffs> auxBuffList = Helpers.instance.GetPlayerData().p1Buffs;

        if (playerNum == 1)
        {
            auxBuffList = Helpers.instance.GetPlayerData().p2Buffs;
        }

        foreach (PlayerBuffs buff in auxBuffList)
        {
            if (buff.buffType == buffType && buff.active && buff.usesSeconds)
            {
                totalSeconds += buff.remainingSeconds;
            }
        }

        return totalSeconds;
    }

    public int GetAllRemainingUsesFrom(PlayerBuffTypes buffType, int playerNum)
    {
        int totalUses = 0;

        List<PlayerBuffs> auxBuffList = Helpers.instance.GetPlayerData().p1Buffs;

        if (playerNum == 1)
        {
            auxBuffList = Helpers.instance.GetPlayerData().p2Buffs;
        }

        foreach (PlayerBuffs buff in auxBuffList)
        {
            if (buff.buffType == buffType && buff.active)
            {
                totalUses += buff.remainingUses;
            }
        }

        return totalUses;
    }

    public int GetAllTotalUsesFrom(PlayerBuffTypes buffType, int playerNum)
    {
        int totalUses = 0;

        List<PlayerBuffs> auxBuffList = Helpers.instance.GetPlayerData().p1Buffs;

        if (playerNum == 1)
        {
            auxBuffList = Helpers.instance.GetPlayerData().p2Buffs;
        }

        foreach (PlayerBuffs buff in auxBuffList)
        {
            if (buff.buffType == buffType && buff.active)
            {
                totalUses += buff.totalUses;
            }
        }

        return totalUses;
    }

    public void ChangeColor(Color targetColor)
    {
        buffText.color = targetColor;
        // Depends on child order: the first child is tinted as the icon and the second as its
        // circle.
        transform.GetChild(0).GetComponent<Image>().color = targetColor; //char
        transform.GetChild(1).GetComponent<Image>().color = targetColor; //circle
    }

    public void ApplyImage(Sprite sprite)
    {
        // The sprite is replaced and resized to native size only when it changes, so repeated
        // calls leave the size alone.
        if (buffImage.sprite != sprite)
        {
            buffImage.sprite = sprite;
            buffImage.SetNativeSize();
        }
    }
}
