/*
 * Supplies this game's settings: five art sets, one counted as included, the asset bundle names
 * and hash strings for each set, and one live effect name for each of the 100 levels. It also
 * advances the base class's music cross-fade every frame. TOTAL_ART_SETS is assigned before
 * InitBase because InitBase sizes its arrays and scroll range from it.
 */
using UnityEngine;


public class FairyWonderlandGameConfig : BaseGameConfig
{   
    /// <summary>
    /// Sets the counts, runs InitBase, and then fills the remaining constants; InitBase reads none
    /// of the later fields, so where they are assigned does not matter.
    /// </summary>
    public override void InitConfig()
    {
        SETS_INCLUDED_IN_GAME = 1;      
        TOTAL_ART_SETS = 5;

        InitBase();

        GAME_PACKAGE_NAME = "com.mivinix.hiddenscenes.fairypuzzleadventure";
        GAME_IS_AMAZON = false;

        
        // The four bundle arrays run in parallel by set: entry k of a name array pairs with entry
        // k of its hash array, and each holds five entries, one per art set.
        ASSET_BUNDLE_SET_NAMES = new string[] { "fairywonderlandset1", "fairywonderlandset2", "fairywonderlandset3", "fairywonderlandset4", "fairywonderlandset5" };
        ASSET_BUNDLE_SET_HASH = new string[] { "490c41a6812a41021f8a0580d1b5c40d", "8ca06c990d11b1bc474355619e94dcb1", "4c7108dec95a7d74355e5bfcf0cc58a3", "0e927b6ca363a27beee5c59e0dfb61bd", "f53a6e3996d97b2a6505f1ac19c23cfe" };
        ASSET_BUNDLE_ICON_NAMES = new string[] { "fairywonderlandicons1", "fairywonderlandicons2", "fairywonderlandicons3", "fairywonderlandicons4", "fairywonderlandicons5" };
        ASSET_BUNDLE_ICON_HASH = new string[] { "82cf57943f1419e7815c89051ebcf4cc", "4cd0a5558493b0679e071c141fc729a3", "b143fdb6f2c918b1039931d9bb49940c", "bc70877162eeb37cd8bffb2ab35f5d79", "78094227b29537036ecb1fe47e0d236e" };

        GAME_MENU_ART_INDEX = 11;


        //     LIVE IMAGE EFFECTS
        liveEffects = new string[TOTAL_ART_SETS * 20];
        // SET 1
        liveEffects[0] = "LiveFirefliesLess";
        // A level reads the effect at its own index, and set s covers indices 20(s-1) to 20s-1,
        // the same grouping the base class uses for bundle loading; nothing here checks the names.
        liveEffects[1] = "LiveSparklesYellowBlue";
        liveEffects[2] = "LiveFirefliesLess";
        liveEffects[3] = "LiveFallingLeavesLight";
        liveEffects[4] = "LiveFirefliesRainbowLess";
        liveEffects[5] = "LiveFireflies";
        liveEffects[6] = "LiveFirefliesLess";
        liveEffects[7] = "LiveFireflies";
        liveEffects[8] = "LiveFloatingEmbersUpward";
        liveEffects[9] = "LiveFallingLeavesLight";
        liveEffects[10] = "LiveFirefliesLess";
        liveEffects[11] = "LiveSparklesRedBlue";
        liveEffects[12] = "LiveFirefliesLess";
        liveEffects[13] = "LiveFireflies";
        liveEffects[14] = "LiveFallingLeavesLight";
        liveEffects[15] = "LiveSkyRays";
        liveEffects[16] = "LiveFallingLeavesLight";
        liveEffects[17] = "LiveFirefliesLess";
        liveEffects[18] = "LiveSoapBubbles";
        liveEffects[19] = "LiveFirefliesRainbowLess";
        // SET 2
        liveEffects[20] = "LiveFallingLeavesLight";
        // Set 2 covers indices 20 to 39; for example, level 25 reads "LiveSparklesYellowBlue".
        liveEffects[21] = "LiveSparklesYellowBlue";
        liveEffects[22] = "LiveSparklesYellowBlue";
        liveEffects[23] = "LiveFireflies";
        liveEffects[24] = "LiveFireflies";
        liveEffects[25] = "LiveSparklesYellowBlue";
        liveEffects[26] = "LiveSparklesYellowBlue";
        liveEffects[27] = "LiveSparklesRedBlue";
        liveEffects[28] = "LiveFallingLeavesLight";
        liveEffects[29] = "LiveFallingLeavesLight";
        liveEffects[30] = "LiveFirefliesRainbowLess";
        liveEffects[31] = "LiveFirefliesLess";
        liveEffects[32] = "LiveSparklesYellowBlue";
        liveEffects[33] = "LiveFallingLeavesBrownLight";
        liveEffects[34] = "LiveFallingLeavesLight";
        liveEffects[35] = "LiveFirefliesLess";
        liveEffects[36] = "LiveFirefliesLess";
        liveEffects[37] = "LiveFallingLeavesLight";
        liveEffects[38] = "LiveFallingLeavesLight";
        liveEffects[39] = "LiveSparklesYellowBlue";
        // SET 3
        liveEffects[40] = "LiveFallingLeavesLight";
        // Set 3 covers indices 40 to 59.
        liveEffects[41] = "LiveFallingLeavesLight";
        liveEffects[42] = "LiveSparklesYellowBlue";
        liveEffects[43] = "LiveFirefliesLess";
        liveEffects[44] = "LiveSparklesYellowBlue";
        liveEffects[45] = "LiveFallingLeavesLight";
        liveEffects[46] = "LiveFirefliesLess";
        liveEffects[47] = "LiveSparklesYellowBlue";
        liveEffects[48] = "LiveFallingLeavesLight";
        liveEffects[49] = "LiveSparklesYellowBlue";
        liveEffects[50] = "LiveFallingLeavesLight";
        liveEffects[51] = "LiveFirefliesRainbowLess";
        liveEffects[52] = "LiveSparklesRedBlue";
        liveEffects[53] = "LiveFireflies";
        liveEffects[54] = "LiveSparklesYellowBlue";
        liveEffects[55] = "LiveFireflies";
        liveEffects[56] = "LiveFirefliesRainbowLess";
        liveEffects[57] = "LiveFirefliesLess";
        liveEffects[58] = "LiveFallingLeavesLight";
        liveEffects[59] = "LiveSparklesYellowBlue";
        // SET 4
        liveEffects[60] = "LiveFirefliesRainbowLess";
        // Set 4 covers indices 60 to 79.
        liveEffects[61] = "LiveSparklesYellowBlue";
        liveEffects[62] = "LiveFallingLeavesLight";
        liveEffects[63] = "LiveFallingLeavesLight";
        liveEffects[64] = "LiveFallingLeavesLight";
        liveEffects[65] = "LiveFirefliesRainbowLess";
        liveEffects[66] = "LiveFirefliesLess";
        liveEffects[67] = "LiveSparklesYellowBlue";
        liveEffects[68] = "LiveFallingLeavesLight";
        liveEffects[69] = "LiveFallingLeavesLight";
        liveEffects[70] = "LiveFloatingEmbersUpward";
        liveEffects[71] = "LiveSparklesRedBlue";
        liveEffects[72] = "LiveFirefliesLess";
        liveEffects[73] = "LiveFallingLeavesLight";
        liveEffects[74] = "LiveFallingLeavesLight";
        liveEffects[75] = "LiveSkyRays";
        liveEffects[76] = "LiveFirefliesRainbowLess";
        liveEffects[77] = "LiveFallingLeavesLight";
        liveEffects[78] = "LiveSoapBubbles";
        liveEffects[79] = "LiveFireflies";
        // SET 5
        liveEffects[80] = "LiveFallingLeavesLight";
        // Set 5 covers indices 80 to 99, the last of the TOTAL_ART_SETS * 20 = 100 slots; another
        // set would need TOTAL_ART_SETS raised so the array grows.
        liveEffects[81] = "LiveSparklesYellowBlue";
        liveEffects[82] = "LiveFallingLeavesLight";
        liveEffects[83] = "LiveFallingLeavesLight";
        liveEffects[84] = "LiveFallingLeavesLight";
        liveEffects[85] = "LiveSparklesRedBlue";
        liveEffects[86] = "LiveFireflies";
        liveEffects[87] = "LiveSparklesYellowBlue";
        liveEffects[88] = "LiveFallingLeavesLight";
        liveEffects[89] = "LiveFireflies";
        liveEffects[90] = "LiveFloatingEmbersUpward";
        liveEffects[91] = "LiveSparklesRedBlue";
        liveEffects[92] = "LiveFirefliesLess";
        liveEffects[93] = "LiveFallingLeavesLight";
        liveEffects[94] = "LiveFireflies";
        liveEffects[95] = "LiveSkyRays";
        liveEffects[96] = "LiveFirefliesRainbowLess";
        liveEffects[97] = "LiveFallingLeavesLight";
        liveEffects[98] = "LiveDustStormLight";
        liveEffects[99] = "LiveFireflies";



    }

    // Update is called once per frame
    void Update()
    {
        // Drives the cross-fade every frame; without this call, a map change would pick the fade
        // tracks but never change their volume.
        UpdateMusic();
    }

}
