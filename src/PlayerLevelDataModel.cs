/*
 * Exposes one player level's configuration: the level number, XP and coin reward, each read by key
 * from the base model's property store with 0 as the default. It also provides per-key lists of
 * stat modifiers parsed from JSON.
 */
using System;
using System.Collections.Generic;
using PlayFab.Json;

/// <summary>
/// A data model used to configs ore represent Player Levels
/// </summary>
public class PlayerLevelDataModel : BaseDataModel
{
    // [Order=0][Display Name="Level"][Type=uint][Min=0]
    public uint Level
    {
        get { return GetProperty<uint>(0, "Level"); }
        private set { SetProperty<uint>(value, "Level"); }
    }

    // [Order=0][Display Name="XP"][Type=int][Min=0]
    public int XP
    {
        get { return GetProperty<int>(0, "XP"); }
        private set { SetProperty<int>(value, "XP"); }
    }

    // [Order=0][Display Name="Coins"][Type=uint][Min=0]
    public uint CoinsReward
    {
        get { return GetProperty<uint>(0, "CoinsReward"); }
        private set { SetProperty<uint>(value, "CoinsReward"); }
    }

    // [Order=40][Display Name="Modifiers List"][Type=Dictionary<string,PlayerModifierDataModel-List>][Min=0]
    public Dictionary<string, List<BaseStat.Modifier>> Modifiers
    {
        // Parsed once from the Modifiers JSON array and cached; if that property is absent, the
        // result is null and the lookup repeats on the next access.
        get
        {
            if (mModifiers == null)
            {
                var modifiersList = base.GetProperty<JsonArray>("Modifiers");
                if (modifiersList != null)
                {
                    mModifiers = ProcessModifiers(modifiersList);
                }
            }
            return mModifiers;
        }
    }

    private Dictionary<string, List<BaseStat.Modifier>> mModifiers;
};
