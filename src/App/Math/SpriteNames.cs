/*
 * Converts between the members of the nested SpriteName enum and string keys, keeping one list of
 * names in three places: the enum, the RegisterNames calls and the FromName branches.
 * RegisterNames hands each key to Globals.AddListEntry under RegistryKey in declaration order, so
 * the zero-based position of each call equals the value of the member it names. FromName compares
 * its argument with each key by exact, case-sensitive equality and returns the matching member, or
 * throws ModuleConfigException when none matches. Nothing derives one list from another, so all
 * three must be edited together, and some keys are not the member name lowercased.
 */
using System;
using UnityEngine;
using AppGlobals;
using EditorFactories;
using Object = UnityEngine.Object;

namespace App.Math
{
    /// <summary>
    /// A static holder with no fields and no instances. Its only side effect is the
    /// Globals.AddListEntry calls that RegisterNames makes. FromName reads nothing but its argument
    /// and its own string literals, so it gives the same answers whether or not RegisterNames has
    /// run.
    /// </summary>
    public static class SpriteNames 
    {
        /// <summary>
        /// Members have no explicit values, so each one's integer is its zero-based position:
        /// Achico6Icon is 0, Btn0 is 45, and RTab1, the last of 277, is 276. Inserting, removing or
        /// moving a member renumbers every member after it. That changes any value code holds as an
        /// integer, and it breaks the match between enum order and the order of the RegisterNames
        /// calls unless the same change is made there and in FromName.
        /// </summary>
        public enum SpriteName 
        {
            /// <summary>
            /// Achico6Icon (0) through FaithInGodsIcon (8) open the run of icon members that ends
            /// with ZeusArrowIcon at 24. These keys are the member names lowercased, as with
            /// Goldsmall1Icon and "goldsmall1icon". Achico6Icon is not Achico6 (121), whose key
            /// lacks the "icon" suffix; FromName compares whole strings, so neither key can be
            /// taken for the other.
            /// </summary>
            Achico6Icon,ApolonIcon,AresIcon,ArtemidaIcon,CasketIcon,CompassIcon,ConchItemIcon,DolphinFinIcon,FaithInGodsIcon,
            Food1Icon,ForceSeasIcon,GiftBowlIcon,Goldsmall1Icon,HermesIcon,RageHeavenIcon,SheepSmallIcon,SignetIcon,StonesSmall3Icon,TorchIcon,
            /// <summary>
            /// GameMapAva0 is 25, and MessageBg1 to MessageBg4 are 26 to 29. MessageBarBg2 lies
            /// much later at 104, and MessageBarBg0 and MessageBarBg1 later still at 181 and 182,
            /// so similar names give no hint of neighbouring values.
            /// </summary>
            WaterJugIcon,WeaponSmall1Icon,WheatIcon,WindmillIcon,WorkerIcon,ZeusArrowIcon,GameMapAva0,MessageBg1,MessageBg2,MessageBg3,
            /// <summary>
            /// EffectsSphere0 to EffectsSphere2 (37 to 39) have the keys "effectsphere0" to
            /// "effectsphere2", with one s after "effect", while the EffectsArea keys keep
            /// "effects". The key that counts is the string spelled in RegisterNames and FromName,
            /// not one built from the member name.
            /// </summary>
            MessageBg4,EffectsArea0,EffectsArea1,EffectsArea2,EffectsAreaBaack0,EffectsAreaBaack1,EffectsAreaUp0,EffectsAreaUp1,EffectsSphere0,EffectsSphere1,
            /// <summary>
            /// BgTaskCline (44) has the key "bgtasckline", another key that does not come from
            /// lowercasing. The numbered buttons start at Btn0 (45) and run to Btn18 (63), so BtnN
            /// has the value 45 + N; for example, Btn10 is 55, not 10.
            /// </summary>
            EffectsSphere2,EffectsSun0,AchievementsIco0,AchievementsIcoBg,ArrowApply,BgTaskCline,Btn0,Btn1,Btn2,Btn3,
            Btn4,Btn5,Btn6,Btn7,Btn8,Btn9,Btn10,Btn11,Btn12,Btn13,
            Btn14,Btn15,Btn16,Btn17,Btn18,BtnGsHeader0,BtnProfileActive,BtnProfileNoActive,BtnSmall0,BuildLevelProgress,
            /// <summary>
            /// Check0 is 69, and the Dp members fill 72 to 78, from DpBg0 to DpBonusTimerBg. Their
            /// keys are the lowercased names.
            /// </summary>
            Check0,CheckBrieging,Cursor0,DpBg0,DpBonusBg0,DpBonusBg1,DpBonusBtn0,DpBonusBtn1,DpBonusProgress0,DpBonusTimerBg,
            /// <summary>
            /// FaithInGodsGs (79) and FaithInGodsIcon (8) share a prefix but have separate keys.
            /// GmBtn0 to GmBtn3 are 81 to 84 and GmIco0 to GmIco6 are 85 to 91, so GmIcoN is 85 +
            /// N.
            /// </summary>
            FaithInGodsGs,Field0,GmBtn0,GmBtn1,GmBtn2,GmBtn3,GmIco0,GmIco1,GmIco2,GmIco3,
            GmIco4,GmIco5,GmIco6,GsHeaderBg0,GsHeaderBg1,GsHeaderBg2,HorScroll0,HouseBuildReady,HouseUpgradeReady,IcoBonus0,
            IcoBonus1,IcoBonus2,IcoHelp0,IcoHelp1,InputField0,MessageBarBg2,QuestItmBg,QuestPanelShadow,QuestReady,SelectArea,
            /// <summary>
            /// SelectAreaSmall (109) has the key "selectareaSmall" with an upper-case S, so the
            /// all-lowercase form "selectareasmall" matches nothing in FromName. Achico0 starts at
            /// 115, giving AchicoN the value 115 + N through Achico36 at 151.
            /// </summary>
            SelectAreaSmall,Star0,TaskLineComplete,VertScroll0,WrongPoint,ZombiInBase,Achico0,Achico1,Achico2,Achico3,
            Achico4,Achico5,Achico6,Achico7,Achico8,Achico9,Achico10,Achico11,Achico12,Achico13,
            Achico14,Achico15,Achico16,Achico17,Achico18,Achico19,Achico20,Achico21,Achico22,Achico23,
            Achico24,Achico25,Achico26,Achico27,Achico28,Achico29,Achico30,Achico31,Achico32,Achico33,
            /// <summary>
            /// BtnGameMap1 (152) and BtnGameMap2 (153) are separate from Btn0 to Btn18 and from
            /// GmBtn0 to GmBtn3. LevelMap0 is 158.
            /// </summary>
            Achico34,Achico35,Achico36,BtnGameMap1,BtnGameMap2,ComicsBgBorder,ComicsBtn1,ComicsBtn2,GameMapDownPn0,LevelMap0,
            /// <summary>
            /// LevelMapPart0 to LevelMapPart6 are 159 to 165, so LevelMapPartN is 159 + N.
            /// MapBonusBtn0 to MapBonusBtn4 follow at 166 to 170.
            /// </summary>
            LevelMapPart0,LevelMapPart1,LevelMapPart2,LevelMapPart3,LevelMapPart4,LevelMapPart5,LevelMapPart6,MapBonusBtn0,MapBonusBtn1,MapBonusBtn2,
            /// <summary>
            /// MapBtn0 to MapBtn4 are 171 to 175, and MapIco1, MapIco2 and MapIcoStar are 176 to
            /// 178; there is no MapIco0.
            /// </summary>
            MapBonusBtn3,MapBonusBtn4,MapBtn0,MapBtn1,MapBtn2,MapBtn3,MapBtn4,MapIco1,MapIco2,MapIcoStar,
            /// <summary>
            /// Window backgrounds are out of numeric order. WindowBg6 is 185 and comes before
            /// WindowBg0 at 186, WindowBg1 to WindowBg4 are 187 to 190, Border1 sits among them at
            /// 191, WindowBg5 is 192, WindowBg7 to WindowBg9 are 193 to 195, and WindowBg10 is 246.
            /// A WindowBg value cannot be computed from its digit.
            /// </summary>
            MapOlympBtn,MapOlympBtnBg,MessageBarBg0,MessageBarBg1,ProfileNameField,TutorialArrow,WindowBg6,WindowBg0,WindowBg1,WindowBg2,
            /// <summary>
            /// LevelBriefingIco1 to LevelBriefingIco50 are 196 to 245, so LevelBriefingIcoN is 195
            /// + N. Numbering starts at 1, and no LevelBriefingIco0 exists.
            /// </summary>
            WindowBg3,WindowBg4,Border1,WindowBg5,WindowBg7,WindowBg8,WindowBg9,LevelBriefingIco1,LevelBriefingIco2,LevelBriefingIco3,
            LevelBriefingIco4,LevelBriefingIco5,LevelBriefingIco6,LevelBriefingIco7,LevelBriefingIco8,LevelBriefingIco9,LevelBriefingIco10,LevelBriefingIco11,LevelBriefingIco12,LevelBriefingIco13,
            LevelBriefingIco14,LevelBriefingIco15,LevelBriefingIco16,LevelBriefingIco17,LevelBriefingIco18,LevelBriefingIco19,LevelBriefingIco20,LevelBriefingIco21,LevelBriefingIco22,LevelBriefingIco23,
            LevelBriefingIco24,LevelBriefingIco25,LevelBriefingIco26,LevelBriefingIco27,LevelBriefingIco28,LevelBriefingIco29,LevelBriefingIco30,LevelBriefingIco31,LevelBriefingIco32,LevelBriefingIco33,
            LevelBriefingIco34,LevelBriefingIco35,LevelBriefingIco36,LevelBriefingIco37,LevelBriefingIco38,LevelBriefingIco39,LevelBriefingIco40,LevelBriefingIco41,LevelBriefingIco42,LevelBriefingIco43,
            /// <summary>
            /// WindowBg10 (246) follows the briefing icons, and the R-named members begin with Rbg1
            /// at 247.
            /// </summary>
            LevelBriefingIco44,LevelBriefingIco45,LevelBriefingIco46,LevelBriefingIco47,LevelBriefingIco48,LevelBriefingIco49,LevelBriefingIco50,WindowBg10,Rbg1,Rbg2,
            Rbg3,RbgCroll0,Rbtn0,Rbtn1,Rbtn2,Rcheck1,RdBtnBg0,RdBtnBg1,Rdrop1,RScrollBtn0,
            /// <summary>
            /// RSmallBtn0 to RSmallBtn13 are 261 to 274, so RSmallBtnN is 261 + N. RTab0 and RTab1
            /// close the enum at 275 and 276.
            /// </summary>
            RScrollBtn1,RScrollBtn2,RSmallBtn0,RSmallBtn1,RSmallBtn2,RSmallBtn3,RSmallBtn4,RSmallBtn5,RSmallBtn6,RSmallBtn7,
            RSmallBtn8,RSmallBtn9,RSmallBtn10,RSmallBtn11,RSmallBtn12,RSmallBtn13,RTab0,RTab1
        }
        
        /// <summary>
        /// Each registration call in this class passes this one key, so every name is handed to
        /// Globals under the same list name. As a const, its text is compiled into any code in
        /// other assemblies that uses it. Changing the string therefore means rebuilding that code
        /// too, or it keeps passing the old text.
        /// </summary>
        public const string RegistryKey = "MeshAnimatorsNameEnum";

        /// <summary>
        /// Issues one Globals.AddListEntry call per enum member, 277 in all, with no loop,
        /// condition or return value, so what Globals receives depends only on this fixed sequence.
        /// The calls follow enum order: the call at zero-based position n passes the key of the
        /// member whose value is n, so the 46th call passes "btn0" and Btn0 is 45. Nothing records
        /// that the method has run, so a second call sends all 277 entries again.
        /// </summary>
        public  static void RegisterNames()
        {
            // Position 0 matches Achico6Icon. The icon keys continue to "zeusarrowicon" at
            // position 24, each the member name lowercased.
            Globals.AddListEntry(RegistryKey,"achico6icon");
            Globals.AddListEntry(RegistryKey,"apolonicon");
            Globals.AddListEntry(RegistryKey,"aresicon");
            Globals.AddListEntry(RegistryKey,"artemidaicon");
            Globals.AddListEntry(RegistryKey,"casketicon");
            Globals.AddListEntry(RegistryKey,"compassicon");
            Globals.AddListEntry(RegistryKey,"conchitemicon");
            Globals.AddListEntry(RegistryKey,"dolphinfinicon");
            Globals.AddListEntry(RegistryKey,"faithingodsicon");
            Globals.AddListEntry(RegistryKey,"food1icon");
            Globals.AddListEntry(RegistryKey,"forceseasicon");
            Globals.AddListEntry(RegistryKey,"giftbowlicon");
            Globals.AddListEntry(RegistryKey,"goldsmall1icon");
            Globals.AddListEntry(RegistryKey,"hermesicon");
            Globals.AddListEntry(RegistryKey,"rageheavenicon");
            Globals.AddListEntry(RegistryKey,"sheepsmallicon");
            Globals.AddListEntry(RegistryKey,"signeticon");
            Globals.AddListEntry(RegistryKey,"stonessmall3icon");
            Globals.AddListEntry(RegistryKey,"torchicon");
            Globals.AddListEntry(RegistryKey,"waterjugicon");
            Globals.AddListEntry(RegistryKey,"weaponsmall1icon");
            Globals.AddListEntry(RegistryKey,"wheaticon");
            Globals.AddListEntry(RegistryKey,"windmillicon");
            Globals.AddListEntry(RegistryKey,"workericon");
            Globals.AddListEntry(RegistryKey,"zeusarrowicon");
            // Positions 25 to 29 hold "gamemapava0" and the four message backgrounds, numbered
            // from 1 like MessageBg1 to MessageBg4.
            Globals.AddListEntry(RegistryKey,"gamemapava0");
            Globals.AddListEntry(RegistryKey,"messagebg1");
            Globals.AddListEntry(RegistryKey,"messagebg2");
            Globals.AddListEntry(RegistryKey,"messagebg3");
            Globals.AddListEntry(RegistryKey,"messagebg4");
            // Positions 30 to 40 hold the effect keys. "effectsphere0" to "effectsphere2" are
            // spelled with one s after "effect", and the same literals appear in FromName, where
            // they must stay spelled the same way.
            Globals.AddListEntry(RegistryKey,"effectsarea0");
            Globals.AddListEntry(RegistryKey,"effectsarea1");
            Globals.AddListEntry(RegistryKey,"effectsarea2");
            Globals.AddListEntry(RegistryKey,"effectsareabaack0");
            Globals.AddListEntry(RegistryKey,"effectsareabaack1");
            Globals.AddListEntry(RegistryKey,"effectsareaup0");
            Globals.AddListEntry(RegistryKey,"effectsareaup1");
            Globals.AddListEntry(RegistryKey,"effectsphere0");
            Globals.AddListEntry(RegistryKey,"effectsphere1");
            Globals.AddListEntry(RegistryKey,"effectsphere2");
            Globals.AddListEntry(RegistryKey,"effectssun0");
            Globals.AddListEntry(RegistryKey,"achievementsico0");
            Globals.AddListEntry(RegistryKey,"achievementsicobg");
            Globals.AddListEntry(RegistryKey,"arrowapply");
            // "bgtasckline" at position 44 is the key of BgTaskCline. This literal and the one in
            // FromName must be identical for the name registered here to resolve.
            Globals.AddListEntry(RegistryKey,"bgtasckline");
            // Positions 45 to 63 hold one key per button, Btn0 to Btn18, in the same ascending
            // order as the enum.
            Globals.AddListEntry(RegistryKey,"btn0");
            Globals.AddListEntry(RegistryKey,"btn1");
            Globals.AddListEntry(RegistryKey,"btn2");
            Globals.AddListEntry(RegistryKey,"btn3");
            Globals.AddListEntry(RegistryKey,"btn4");
            Globals.AddListEntry(RegistryKey,"btn5");
            Globals.AddListEntry(RegistryKey,"btn6");
            Globals.AddListEntry(RegistryKey,"btn7");
            Globals.AddListEntry(RegistryKey,"btn8");
            Globals.AddListEntry(RegistryKey,"btn9");
            Globals.AddListEntry(RegistryKey,"btn10");
            Globals.AddListEntry(RegistryKey,"btn11");
            Globals.AddListEntry(RegistryKey,"btn12");
            Globals.AddListEntry(RegistryKey,"btn13");
            Globals.AddListEntry(RegistryKey,"btn14");
            Globals.AddListEntry(RegistryKey,"btn15");
            Globals.AddListEntry(RegistryKey,"btn16");
            Globals.AddListEntry(RegistryKey,"btn17");
            Globals.AddListEntry(RegistryKey,"btn18");
            // "btngsheader0" to "buildlevelprogress" take positions 64 to 68, matching
            // BtnGsHeader0 through BuildLevelProgress.
            Globals.AddListEntry(RegistryKey,"btngsheader0");
            Globals.AddListEntry(RegistryKey,"btnprofileactive");
            Globals.AddListEntry(RegistryKey,"btnprofilenoactive");
            Globals.AddListEntry(RegistryKey,"btnsmall0");
            Globals.AddListEntry(RegistryKey,"buildlevelprogress");
            Globals.AddListEntry(RegistryKey,"check0");
            Globals.AddListEntry(RegistryKey,"checkbrieging");
            Globals.AddListEntry(RegistryKey,"cursor0");
            // The Dp keys take positions 72 to 78: "dpbg0" is 72 and "dpbonustimerbg" is 78.
            Globals.AddListEntry(RegistryKey,"dpbg0");
            Globals.AddListEntry(RegistryKey,"dpbonusbg0");
            Globals.AddListEntry(RegistryKey,"dpbonusbg1");
            Globals.AddListEntry(RegistryKey,"dpbonusbtn0");
            Globals.AddListEntry(RegistryKey,"dpbonusbtn1");
            Globals.AddListEntry(RegistryKey,"dpbonusprogress0");
            Globals.AddListEntry(RegistryKey,"dpbonustimerbg");
            Globals.AddListEntry(RegistryKey,"faithingodsgs");
            Globals.AddListEntry(RegistryKey,"field0");
            // Positions 81 to 91 hold four "gmbtn" keys, then seven "gmico" keys numbered 0 to 6.
            Globals.AddListEntry(RegistryKey,"gmbtn0");
            Globals.AddListEntry(RegistryKey,"gmbtn1");
            Globals.AddListEntry(RegistryKey,"gmbtn2");
            Globals.AddListEntry(RegistryKey,"gmbtn3");
            Globals.AddListEntry(RegistryKey,"gmico0");
            Globals.AddListEntry(RegistryKey,"gmico1");
            Globals.AddListEntry(RegistryKey,"gmico2");
            Globals.AddListEntry(RegistryKey,"gmico3");
            Globals.AddListEntry(RegistryKey,"gmico4");
            Globals.AddListEntry(RegistryKey,"gmico5");
            Globals.AddListEntry(RegistryKey,"gmico6");
            Globals.AddListEntry(RegistryKey,"gsheaderbg0");
            Globals.AddListEntry(RegistryKey,"gsheaderbg1");
            Globals.AddListEntry(RegistryKey,"gsheaderbg2");
            Globals.AddListEntry(RegistryKey,"horscroll0");
            Globals.AddListEntry(RegistryKey,"housebuildready");
            Globals.AddListEntry(RegistryKey,"houseupgradeready");
            Globals.AddListEntry(RegistryKey,"icobonus0");
            Globals.AddListEntry(RegistryKey,"icobonus1");
            Globals.AddListEntry(RegistryKey,"icobonus2");
            Globals.AddListEntry(RegistryKey,"icohelp0");
            Globals.AddListEntry(RegistryKey,"icohelp1");
            Globals.AddListEntry(RegistryKey,"inputfield0");
            // "messagebarbg2" at 104 comes well before "messagebarbg0" and "messagebarbg1" at 181
            // and 182, mirroring the enum. Keep that order here for as long as the enum keeps it.
            Globals.AddListEntry(RegistryKey,"messagebarbg2");
            Globals.AddListEntry(RegistryKey,"questitmbg");
            Globals.AddListEntry(RegistryKey,"questpanelshadow");
            Globals.AddListEntry(RegistryKey,"questready");
            Globals.AddListEntry(RegistryKey,"selectarea");
            // "selectareaSmall" keeps its capital S here and in FromName. Matching is exact, so
            // both literals must stay alike character for character, capital included.
            Globals.AddListEntry(RegistryKey,"selectareaSmall");
            Globals.AddListEntry(RegistryKey,"star0");
            Globals.AddListEntry(RegistryKey,"tasklinecomplete");
            Globals.AddListEntry(RegistryKey,"vertscroll0");
            Globals.AddListEntry(RegistryKey,"wrongpoint");
            Globals.AddListEntry(RegistryKey,"zombiinbase");
            // Positions 115 to 151 hold "achico0" to "achico36". These are distinct from
            // "achico6icon" at position 0, and "achico6" lands at 121.
            Globals.AddListEntry(RegistryKey,"achico0");
            Globals.AddListEntry(RegistryKey,"achico1");
            Globals.AddListEntry(RegistryKey,"achico2");
            Globals.AddListEntry(RegistryKey,"achico3");
            Globals.AddListEntry(RegistryKey,"achico4");
            Globals.AddListEntry(RegistryKey,"achico5");
            Globals.AddListEntry(RegistryKey,"achico6");
            Globals.AddListEntry(RegistryKey,"achico7");
            Globals.AddListEntry(RegistryKey,"achico8");
            Globals.AddListEntry(RegistryKey,"achico9");
            Globals.AddListEntry(RegistryKey,"achico10");
            Globals.AddListEntry(RegistryKey,"achico11");
            Globals.AddListEntry(RegistryKey,"achico12");
            Globals.AddListEntry(RegistryKey,"achico13");
            Globals.AddListEntry(RegistryKey,"achico14");
            Globals.AddListEntry(RegistryKey,"achico15");
            Globals.AddListEntry(RegistryKey,"achico16");
            Globals.AddListEntry(RegistryKey,"achico17");
            Globals.AddListEntry(RegistryKey,"achico18");
            Globals.AddListEntry(RegistryKey,"achico19");
            Globals.AddListEntry(RegistryKey,"achico20");
            Globals.AddListEntry(RegistryKey,"achico21");
            Globals.AddListEntry(RegistryKey,"achico22");
            Globals.AddListEntry(RegistryKey,"achico23");
            Globals.AddListEntry(RegistryKey,"achico24");
            Globals.AddListEntry(RegistryKey,"achico25");
            Globals.AddListEntry(RegistryKey,"achico26");
            Globals.AddListEntry(RegistryKey,"achico27");
            Globals.AddListEntry(RegistryKey,"achico28");
            Globals.AddListEntry(RegistryKey,"achico29");
            Globals.AddListEntry(RegistryKey,"achico30");
            Globals.AddListEntry(RegistryKey,"achico31");
            Globals.AddListEntry(RegistryKey,"achico32");
            Globals.AddListEntry(RegistryKey,"achico33");
            Globals.AddListEntry(RegistryKey,"achico34");
            Globals.AddListEntry(RegistryKey,"achico35");
            Globals.AddListEntry(RegistryKey,"achico36");
            Globals.AddListEntry(RegistryKey,"btngamemap1");
            Globals.AddListEntry(RegistryKey,"btngamemap2");
            Globals.AddListEntry(RegistryKey,"comicsbgborder");
            Globals.AddListEntry(RegistryKey,"comicsbtn1");
            Globals.AddListEntry(RegistryKey,"comicsbtn2");
            Globals.AddListEntry(RegistryKey,"gamemapdownpn0");
            // "levelmap0" is at 158, and "levelmappart0" to "levelmappart6" are at 159 to 165.
            Globals.AddListEntry(RegistryKey,"levelmap0");
            Globals.AddListEntry(RegistryKey,"levelmappart0");
            Globals.AddListEntry(RegistryKey,"levelmappart1");
            Globals.AddListEntry(RegistryKey,"levelmappart2");
            Globals.AddListEntry(RegistryKey,"levelmappart3");
            Globals.AddListEntry(RegistryKey,"levelmappart4");
            Globals.AddListEntry(RegistryKey,"levelmappart5");
            Globals.AddListEntry(RegistryKey,"levelmappart6");
            // Positions 166 to 178 hold map bonus buttons 0 to 4, map buttons 0 to 4, then
            // "mapico1", "mapico2" and "mapicostar".
            Globals.AddListEntry(RegistryKey,"mapbonusbtn0");
            Globals.AddListEntry(RegistryKey,"mapbonusbtn1");
            Globals.AddListEntry(RegistryKey,"mapbonusbtn2");
            Globals.AddListEntry(RegistryKey,"mapbonusbtn3");
            Globals.AddListEntry(RegistryKey,"mapbonusbtn4");
            Globals.AddListEntry(RegistryKey,"mapbtn0");
            Globals.AddListEntry(RegistryKey,"mapbtn1");
            Globals.AddListEntry(RegistryKey,"mapbtn2");
            Globals.AddListEntry(RegistryKey,"mapbtn3");
            Globals.AddListEntry(RegistryKey,"mapbtn4");
            Globals.AddListEntry(RegistryKey,"mapico1");
            Globals.AddListEntry(RegistryKey,"mapico2");
            Globals.AddListEntry(RegistryKey,"mapicostar");
            Globals.AddListEntry(RegistryKey,"mapolympbtn");
            Globals.AddListEntry(RegistryKey,"mapolympbtnbg");
            Globals.AddListEntry(RegistryKey,"messagebarbg0");
            Globals.AddListEntry(RegistryKey,"messagebarbg1");
            Globals.AddListEntry(RegistryKey,"profilenamefield");
            Globals.AddListEntry(RegistryKey,"tutorialarrow");
            // "windowbg6" is sent before "windowbg0" because WindowBg6 precedes WindowBg0 in the
            // enum. Sorting the window calls by digit would break the position-equals-value match
            // for those entries.
            Globals.AddListEntry(RegistryKey,"windowbg6");
            Globals.AddListEntry(RegistryKey,"windowbg0");
            Globals.AddListEntry(RegistryKey,"windowbg1");
            Globals.AddListEntry(RegistryKey,"windowbg2");
            Globals.AddListEntry(RegistryKey,"windowbg3");
            Globals.AddListEntry(RegistryKey,"windowbg4");
            Globals.AddListEntry(RegistryKey,"border1");
            Globals.AddListEntry(RegistryKey,"windowbg5");
            Globals.AddListEntry(RegistryKey,"windowbg7");
            Globals.AddListEntry(RegistryKey,"windowbg8");
            Globals.AddListEntry(RegistryKey,"windowbg9");
            // Positions 196 to 245 hold "levelbriefingico1" to "levelbriefingico50", so the key
            // numbered N is sent at position 195 + N.
            Globals.AddListEntry(RegistryKey,"levelbriefingico1");
            Globals.AddListEntry(RegistryKey,"levelbriefingico2");
            Globals.AddListEntry(RegistryKey,"levelbriefingico3");
            Globals.AddListEntry(RegistryKey,"levelbriefingico4");
            Globals.AddListEntry(RegistryKey,"levelbriefingico5");
            Globals.AddListEntry(RegistryKey,"levelbriefingico6");
            Globals.AddListEntry(RegistryKey,"levelbriefingico7");
            Globals.AddListEntry(RegistryKey,"levelbriefingico8");
            Globals.AddListEntry(RegistryKey,"levelbriefingico9");
            Globals.AddListEntry(RegistryKey,"levelbriefingico10");
            Globals.AddListEntry(RegistryKey,"levelbriefingico11");
            Globals.AddListEntry(RegistryKey,"levelbriefingico12");
            Globals.AddListEntry(RegistryKey,"levelbriefingico13");
            Globals.AddListEntry(RegistryKey,"levelbriefingico14");
            Globals.AddListEntry(RegistryKey,"levelbriefingico15");
            Globals.AddListEntry(RegistryKey,"levelbriefingico16");
            Globals.AddListEntry(RegistryKey,"levelbriefingico17");
            Globals.AddListEntry(RegistryKey,"levelbriefingico18");
            Globals.AddListEntry(RegistryKey,"levelbriefingico19");
            Globals.AddListEntry(RegistryKey,"levelbriefingico20");
            Globals.AddListEntry(RegistryKey,"levelbriefingico21");
            Globals.AddListEntry(RegistryKey,"levelbriefingico22");
            Globals.AddListEntry(RegistryKey,"levelbriefingico23");
            Globals.AddListEntry(RegistryKey,"levelbriefingico24");
            Globals.AddListEntry(RegistryKey,"levelbriefingico25");
            Globals.AddListEntry(RegistryKey,"levelbriefingico26");
            Globals.AddListEntry(RegistryKey,"levelbriefingico27");
            Globals.AddListEntry(RegistryKey,"levelbriefingico28");
            Globals.AddListEntry(RegistryKey,"levelbriefingico29");
            Globals.AddListEntry(RegistryKey,"levelbriefingico30");
            Globals.AddListEntry(RegistryKey,"levelbriefingico31");
            Globals.AddListEntry(RegistryKey,"levelbriefingico32");
            Globals.AddListEntry(RegistryKey,"levelbriefingico33");
            Globals.AddListEntry(RegistryKey,"levelbriefingico34");
            Globals.AddListEntry(RegistryKey,"levelbriefingico35");
            Globals.AddListEntry(RegistryKey,"levelbriefingico36");
            Globals.AddListEntry(RegistryKey,"levelbriefingico37");
            Globals.AddListEntry(RegistryKey,"levelbriefingico38");
            Globals.AddListEntry(RegistryKey,"levelbriefingico39");
            Globals.AddListEntry(RegistryKey,"levelbriefingico40");
            Globals.AddListEntry(RegistryKey,"levelbriefingico41");
            Globals.AddListEntry(RegistryKey,"levelbriefingico42");
            Globals.AddListEntry(RegistryKey,"levelbriefingico43");
            Globals.AddListEntry(RegistryKey,"levelbriefingico44");
            Globals.AddListEntry(RegistryKey,"levelbriefingico45");
            Globals.AddListEntry(RegistryKey,"levelbriefingico46");
            Globals.AddListEntry(RegistryKey,"levelbriefingico47");
            Globals.AddListEntry(RegistryKey,"levelbriefingico48");
            Globals.AddListEntry(RegistryKey,"levelbriefingico49");
            Globals.AddListEntry(RegistryKey,"levelbriefingico50");
            // "windowbg10" at 246 is separated from the other window keys, just as WindowBg10 is
            // in the enum.
            Globals.AddListEntry(RegistryKey,"windowbg10");
            // The R-prefixed keys fill positions 247 to 276, from "rbg1" to "rtab1".
            Globals.AddListEntry(RegistryKey,"rbg1");
            Globals.AddListEntry(RegistryKey,"rbg2");
            Globals.AddListEntry(RegistryKey,"rbg3");
            Globals.AddListEntry(RegistryKey,"rbgcroll0");
            Globals.AddListEntry(RegistryKey,"rbtn0");
            Globals.AddListEntry(RegistryKey,"rbtn1");
            Globals.AddListEntry(RegistryKey,"rbtn2");
            Globals.AddListEntry(RegistryKey,"rcheck1");
            Globals.AddListEntry(RegistryKey,"rdbtnbg0");
            Globals.AddListEntry(RegistryKey,"rdbtnbg1");
            Globals.AddListEntry(RegistryKey,"rdrop1");
            Globals.AddListEntry(RegistryKey,"rscrollbtn0");
            Globals.AddListEntry(RegistryKey,"rscrollbtn1");
            Globals.AddListEntry(RegistryKey,"rscrollbtn2");
            // "rsmallbtn0" to "rsmallbtn13" are at positions 261 to 274.
            Globals.AddListEntry(RegistryKey,"rsmallbtn0");
            Globals.AddListEntry(RegistryKey,"rsmallbtn1");
            Globals.AddListEntry(RegistryKey,"rsmallbtn2");
            Globals.AddListEntry(RegistryKey,"rsmallbtn3");
            Globals.AddListEntry(RegistryKey,"rsmallbtn4");
            Globals.AddListEntry(RegistryKey,"rsmallbtn5");
            Globals.AddListEntry(RegistryKey,"rsmallbtn6");
            Globals.AddListEntry(RegistryKey,"rsmallbtn7");
            Globals.AddListEntry(RegistryKey,"rsmallbtn8");
            Globals.AddListEntry(RegistryKey,"rsmallbtn9");
            Globals.AddListEntry(RegistryKey,"rsmallbtn10");
            Globals.AddListEntry(RegistryKey,"rsmallbtn11");
            Globals.AddListEntry(RegistryKey,"rsmallbtn12");
            Globals.AddListEntry(RegistryKey,"rsmallbtn13");
            Globals.AddListEntry(RegistryKey,"rtab0");
            // The last call, position 276, is for RTab1. A member appended to the end of the enum
            // would get 277, and its call belongs after this one to keep positions and values
            // equal.
            Globals.AddListEntry(RegistryKey,"rtab1");
        }
        
        /// <summary>
        /// Looks up the member for a key by testing the argument against each key in turn with the
        /// string == operator, which compares contents ordinally and with case, and returns at the
        /// first match. Tests run in enum order, so cost grows with position: "achico6icon" takes
        /// one test, "btn0" takes 46 and "rtab1" all 277. No two keys are equal, so the order
        /// changes speed only; with a duplicate, the earlier branch would win. A null argument
        /// equals none of the literals and falls through to the throw.
        /// </summary>
        public static SpriteName FromName(string n)
        {
            // The argument is used as given: nothing trims or lowercases it. So " achico6icon" or
            // "Achico6Icon" fail every test and end in the exception.
            if (n=="achico6icon") {
                return SpriteName.Achico6Icon;
            }
            if (n=="apolonicon") {
                return SpriteName.ApolonIcon;
            }
            if (n=="aresicon") {
                return SpriteName.AresIcon;
            }
            if (n=="artemidaicon") {
                return SpriteName.ArtemidaIcon;
            }
            if (n=="casketicon") {
                return SpriteName.CasketIcon;
            }
            if (n=="compassicon") {
                return SpriteName.CompassIcon;
            }
            if (n=="conchitemicon") {
                return SpriteName.ConchItemIcon;
            }
            if (n=="dolphinfinicon") {
                return SpriteName.DolphinFinIcon;
            }
            // "faithingodsicon" (value 8) and "faithingodsgs" (79) are whole-string tests, so
            // neither can return the other's member.
            if (n=="faithingodsicon") {
                return SpriteName.FaithInGodsIcon;
            }
            if (n=="food1icon") {
                return SpriteName.Food1Icon;
            }
            if (n=="forceseasicon") {
                return SpriteName.ForceSeasIcon;
            }
            if (n=="giftbowlicon") {
                return SpriteName.GiftBowlIcon;
            }
            if (n=="goldsmall1icon") {
                return SpriteName.Goldsmall1Icon;
            }
            if (n=="hermesicon") {
                return SpriteName.HermesIcon;
            }
            if (n=="rageheavenicon") {
                return SpriteName.RageHeavenIcon;
            }
            if (n=="sheepsmallicon") {
                return SpriteName.SheepSmallIcon;
            }
            if (n=="signeticon") {
                return SpriteName.SignetIcon;
            }
            if (n=="stonessmall3icon") {
                return SpriteName.StonesSmall3Icon;
            }
            if (n=="torchicon") {
                return SpriteName.TorchIcon;
            }
            if (n=="waterjugicon") {
                return SpriteName.WaterJugIcon;
            }
            if (n=="weaponsmall1icon") {
                return SpriteName.WeaponSmall1Icon;
            }
            if (n=="wheaticon") {
                return SpriteName.WheatIcon;
            }
            if (n=="windmillicon") {
                return SpriteName.WindmillIcon;
            }
            if (n=="workericon") {
                return SpriteName.WorkerIcon;
            }
            if (n=="zeusarrowicon") {
                return SpriteName.ZeusArrowIcon;
            }
            // Tests 26 to 30 return GameMapAva0 and MessageBg1 to MessageBg4, values 25 to 29.
            if (n=="gamemapava0") {
                return SpriteName.GameMapAva0;
            }
            if (n=="messagebg1") {
                return SpriteName.MessageBg1;
            }
            if (n=="messagebg2") {
                return SpriteName.MessageBg2;
            }
            if (n=="messagebg3") {
                return SpriteName.MessageBg3;
            }
            if (n=="messagebg4") {
                return SpriteName.MessageBg4;
            }
            if (n=="effectsarea0") {
                return SpriteName.EffectsArea0;
            }
            if (n=="effectsarea1") {
                return SpriteName.EffectsArea1;
            }
            if (n=="effectsarea2") {
                return SpriteName.EffectsArea2;
            }
            if (n=="effectsareabaack0") {
                return SpriteName.EffectsAreaBaack0;
            }
            if (n=="effectsareabaack1") {
                return SpriteName.EffectsAreaBaack1;
            }
            if (n=="effectsareaup0") {
                return SpriteName.EffectsAreaUp0;
            }
            if (n=="effectsareaup1") {
                return SpriteName.EffectsAreaUp1;
            }
            // The keys tested here, "effectsphere0" to "effectsphere2", use one s after "effect".
            // "effectssphere0" matches nothing and throws, even though it is EffectsSphere0
            // lowercased.
            if (n=="effectsphere0") {
                return SpriteName.EffectsSphere0;
            }
            if (n=="effectsphere1") {
                return SpriteName.EffectsSphere1;
            }
            if (n=="effectsphere2") {
                return SpriteName.EffectsSphere2;
            }
            if (n=="effectssun0") {
                return SpriteName.EffectsSun0;
            }
            if (n=="achievementsico0") {
                return SpriteName.AchievementsIco0;
            }
            if (n=="achievementsicobg") {
                return SpriteName.AchievementsIcoBg;
            }
            if (n=="arrowapply") {
                return SpriteName.ArrowApply;
            }
            // The key "bgtasckline" returns BgTaskCline (44). Passing "bgtaskcline", the
            // lowercased member name, matches nothing.
            if (n=="bgtasckline") {
                return SpriteName.BgTaskCline;
            }
            // Trace for "btn7": the 45 tests above fail, then "btn0" to "btn6" fail, and the 53rd
            // test matches, returning Btn7 with value 52. "btn1" does not match "btn10" or the
            // reverse, since equality covers the whole string.
            if (n=="btn0") {
                return SpriteName.Btn0;
            }
            if (n=="btn1") {
                return SpriteName.Btn1;
            }
            if (n=="btn2") {
                return SpriteName.Btn2;
            }
            if (n=="btn3") {
                return SpriteName.Btn3;
            }
            if (n=="btn4") {
                return SpriteName.Btn4;
            }
            if (n=="btn5") {
                return SpriteName.Btn5;
            }
            if (n=="btn6") {
                return SpriteName.Btn6;
            }
            if (n=="btn7") {
                return SpriteName.Btn7;
            }
            if (n=="btn8") {
                return SpriteName.Btn8;
            }
            if (n=="btn9") {
                return SpriteName.Btn9;
            }
            if (n=="btn10") {
                return SpriteName.Btn10;
            }
            if (n=="btn11") {
                return SpriteName.Btn11;
            }
            if (n=="btn12") {
                return SpriteName.Btn12;
            }
            if (n=="btn13") {
                return SpriteName.Btn13;
            }
            if (n=="btn14") {
                return SpriteName.Btn14;
            }
            if (n=="btn15") {
                return SpriteName.Btn15;
            }
            if (n=="btn16") {
                return SpriteName.Btn16;
            }
            if (n=="btn17") {
                return SpriteName.Btn17;
            }
            if (n=="btn18") {
                return SpriteName.Btn18;
            }
            if (n=="btngsheader0") {
                return SpriteName.BtnGsHeader0;
            }
            if (n=="btnprofileactive") {
                return SpriteName.BtnProfileActive;
            }
            if (n=="btnprofilenoactive") {
                return SpriteName.BtnProfileNoActive;
            }
            if (n=="btnsmall0") {
                return SpriteName.BtnSmall0;
            }
            if (n=="buildlevelprogress") {
                return SpriteName.BuildLevelProgress;
            }
            if (n=="check0") {
                return SpriteName.Check0;
            }
            if (n=="checkbrieging") {
                return SpriteName.CheckBrieging;
            }
            if (n=="cursor0") {
                return SpriteName.Cursor0;
            }
            if (n=="dpbg0") {
                return SpriteName.DpBg0;
            }
            if (n=="dpbonusbg0") {
                return SpriteName.DpBonusBg0;
            }
            if (n=="dpbonusbg1") {
                return SpriteName.DpBonusBg1;
            }
            if (n=="dpbonusbtn0") {
                return SpriteName.DpBonusBtn0;
            }
            if (n=="dpbonusbtn1") {
                return SpriteName.DpBonusBtn1;
            }
            if (n=="dpbonusprogress0") {
                return SpriteName.DpBonusProgress0;
            }
            if (n=="dpbonustimerbg") {
                return SpriteName.DpBonusTimerBg;
            }
            if (n=="faithingodsgs") {
                return SpriteName.FaithInGodsGs;
            }
            if (n=="field0") {
                return SpriteName.Field0;
            }
            if (n=="gmbtn0") {
                return SpriteName.GmBtn0;
            }
            if (n=="gmbtn1") {
                return SpriteName.GmBtn1;
            }
            if (n=="gmbtn2") {
                return SpriteName.GmBtn2;
            }
            if (n=="gmbtn3") {
                return SpriteName.GmBtn3;
            }
            // GmIco0 to GmIco6 return values 85 to 91; "gmico7" is not a key and throws.
            if (n=="gmico0") {
                return SpriteName.GmIco0;
            }
            if (n=="gmico1") {
                return SpriteName.GmIco1;
            }
            if (n=="gmico2") {
                return SpriteName.GmIco2;
            }
            if (n=="gmico3") {
                return SpriteName.GmIco3;
            }
            if (n=="gmico4") {
                return SpriteName.GmIco4;
            }
            if (n=="gmico5") {
                return SpriteName.GmIco5;
            }
            if (n=="gmico6") {
                return SpriteName.GmIco6;
            }
            if (n=="gsheaderbg0") {
                return SpriteName.GsHeaderBg0;
            }
            if (n=="gsheaderbg1") {
                return SpriteName.GsHeaderBg1;
            }
            if (n=="gsheaderbg2") {
                return SpriteName.GsHeaderBg2;
            }
            if (n=="horscroll0") {
                return SpriteName.HorScroll0;
            }
            if (n=="housebuildready") {
                return SpriteName.HouseBuildReady;
            }
            if (n=="houseupgradeready") {
                return SpriteName.HouseUpgradeReady;
            }
            if (n=="icobonus0") {
                return SpriteName.IcoBonus0;
            }
            if (n=="icobonus1") {
                return SpriteName.IcoBonus1;
            }
            if (n=="icobonus2") {
                return SpriteName.IcoBonus2;
            }
            if (n=="icohelp0") {
                return SpriteName.IcoHelp0;
            }
            if (n=="icohelp1") {
                return SpriteName.IcoHelp1;
            }
            if (n=="inputfield0") {
                return SpriteName.InputField0;
            }
            // "messagebarbg2" returns MessageBarBg2 at 104, far from MessageBarBg0 and
            // MessageBarBg1, which are tested near the end at 181 and 182.
            if (n=="messagebarbg2") {
                return SpriteName.MessageBarBg2;
            }
            if (n=="questitmbg") {
                return SpriteName.QuestItmBg;
            }
            if (n=="questpanelshadow") {
                return SpriteName.QuestPanelShadow;
            }
            if (n=="questready") {
                return SpriteName.QuestReady;
            }
            if (n=="selectarea") {
                return SpriteName.SelectArea;
            }
            // Only the exact literal "selectareaSmall" returns SelectAreaSmall (109).
            // "selectareasmall" and "SELECTAREASMALL" both fall through to the throw.
            if (n=="selectareaSmall") {
                return SpriteName.SelectAreaSmall;
            }
            if (n=="star0") {
                return SpriteName.Star0;
            }
            if (n=="tasklinecomplete") {
                return SpriteName.TaskLineComplete;
            }
            if (n=="vertscroll0") {
                return SpriteName.VertScroll0;
            }
            if (n=="wrongpoint") {
                return SpriteName.WrongPoint;
            }
            if (n=="zombiinbase") {
                return SpriteName.ZombiInBase;
            }
            // Trace for "achico12": it fails the first 127 tests, including "achico6icon" at the
            // very first, and matches on the 128th, returning Achico12 with value 127.
            if (n=="achico0") {
                return SpriteName.Achico0;
            }
            if (n=="achico1") {
                return SpriteName.Achico1;
            }
            if (n=="achico2") {
                return SpriteName.Achico2;
            }
            if (n=="achico3") {
                return SpriteName.Achico3;
            }
            if (n=="achico4") {
                return SpriteName.Achico4;
            }
            if (n=="achico5") {
                return SpriteName.Achico5;
            }
            if (n=="achico6") {
                return SpriteName.Achico6;
            }
            if (n=="achico7") {
                return SpriteName.Achico7;
            }
            if (n=="achico8") {
                return SpriteName.Achico8;
            }
            if (n=="achico9") {
                return SpriteName.Achico9;
            }
            if (n=="achico10") {
                return SpriteName.Achico10;
            }
            if (n=="achico11") {
                return SpriteName.Achico11;
            }
            if (n=="achico12") {
                return SpriteName.Achico12;
            }
            if (n=="achico13") {
                return SpriteName.Achico13;
            }
            if (n=="achico14") {
                return SpriteName.Achico14;
            }
            if (n=="achico15") {
                return SpriteName.Achico15;
            }
            if (n=="achico16") {
                return SpriteName.Achico16;
            }
            if (n=="achico17") {
                return SpriteName.Achico17;
            }
            if (n=="achico18") {
                return SpriteName.Achico18;
            }
            if (n=="achico19") {
                return SpriteName.Achico19;
            }
            if (n=="achico20") {
                return SpriteName.Achico20;
            }
            if (n=="achico21") {
                return SpriteName.Achico21;
            }
            if (n=="achico22") {
                return SpriteName.Achico22;
            }
            if (n=="achico23") {
                return SpriteName.Achico23;
            }
            if (n=="achico24") {
                return SpriteName.Achico24;
            }
            if (n=="achico25") {
                return SpriteName.Achico25;
            }
            if (n=="achico26") {
                return SpriteName.Achico26;
            }
            if (n=="achico27") {
                return SpriteName.Achico27;
            }
            if (n=="achico28") {
                return SpriteName.Achico28;
            }
            if (n=="achico29") {
                return SpriteName.Achico29;
            }
            if (n=="achico30") {
                return SpriteName.Achico30;
            }
            if (n=="achico31") {
                return SpriteName.Achico31;
            }
            if (n=="achico32") {
                return SpriteName.Achico32;
            }
            if (n=="achico33") {
                return SpriteName.Achico33;
            }
            if (n=="achico34") {
                return SpriteName.Achico34;
            }
            if (n=="achico35") {
                return SpriteName.Achico35;
            }
            if (n=="achico36") {
                return SpriteName.Achico36;
            }
            if (n=="btngamemap1") {
                return SpriteName.BtnGameMap1;
            }
            if (n=="btngamemap2") {
                return SpriteName.BtnGameMap2;
            }
            if (n=="comicsbgborder") {
                return SpriteName.ComicsBgBorder;
            }
            if (n=="comicsbtn1") {
                return SpriteName.ComicsBtn1;
            }
            if (n=="comicsbtn2") {
                return SpriteName.ComicsBtn2;
            }
            if (n=="gamemapdownpn0") {
                return SpriteName.GameMapDownPn0;
            }
            if (n=="levelmap0") {
                return SpriteName.LevelMap0;
            }
            if (n=="levelmappart0") {
                return SpriteName.LevelMapPart0;
            }
            if (n=="levelmappart1") {
                return SpriteName.LevelMapPart1;
            }
            if (n=="levelmappart2") {
                return SpriteName.LevelMapPart2;
            }
            if (n=="levelmappart3") {
                return SpriteName.LevelMapPart3;
            }
            if (n=="levelmappart4") {
                return SpriteName.LevelMapPart4;
            }
            if (n=="levelmappart5") {
                return SpriteName.LevelMapPart5;
            }
            if (n=="levelmappart6") {
                return SpriteName.LevelMapPart6;
            }
            if (n=="mapbonusbtn0") {
                return SpriteName.MapBonusBtn0;
            }
            if (n=="mapbonusbtn1") {
                return SpriteName.MapBonusBtn1;
            }
            if (n=="mapbonusbtn2") {
                return SpriteName.MapBonusBtn2;
            }
            if (n=="mapbonusbtn3") {
                return SpriteName.MapBonusBtn3;
            }
            if (n=="mapbonusbtn4") {
                return SpriteName.MapBonusBtn4;
            }
            if (n=="mapbtn0") {
                return SpriteName.MapBtn0;
            }
            if (n=="mapbtn1") {
                return SpriteName.MapBtn1;
            }
            if (n=="mapbtn2") {
                return SpriteName.MapBtn2;
            }
            if (n=="mapbtn3") {
                return SpriteName.MapBtn3;
            }
            if (n=="mapbtn4") {
                return SpriteName.MapBtn4;
            }
            if (n=="mapico1") {
                return SpriteName.MapIco1;
            }
            if (n=="mapico2") {
                return SpriteName.MapIco2;
            }
            if (n=="mapicostar") {
                return SpriteName.MapIcoStar;
            }
            // "mapolympbtn" returns MapOlympBtn (179) and "mapolympbtnbg" returns MapOlympBtnBg
            // (180). Each needs its full text, so the shared prefix never picks the wrong one.
            if (n=="mapolympbtn") {
                return SpriteName.MapOlympBtn;
            }
            if (n=="mapolympbtnbg") {
                return SpriteName.MapOlympBtnBg;
            }
            if (n=="messagebarbg0") {
                return SpriteName.MessageBarBg0;
            }
            if (n=="messagebarbg1") {
                return SpriteName.MessageBarBg1;
            }
            if (n=="profilenamefield") {
                return SpriteName.ProfileNameField;
            }
            if (n=="tutorialarrow") {
                return SpriteName.TutorialArrow;
            }
            // Trace for "windowbg6": it matches on test 186 and returns WindowBg6 with value 185.
            // "windowbg0" is tested next and returns 186, so the order here follows the enum, not
            // the digits.
            if (n=="windowbg6") {
                return SpriteName.WindowBg6;
            }
            if (n=="windowbg0") {
                return SpriteName.WindowBg0;
            }
            if (n=="windowbg1") {
                return SpriteName.WindowBg1;
            }
            if (n=="windowbg2") {
                return SpriteName.WindowBg2;
            }
            if (n=="windowbg3") {
                return SpriteName.WindowBg3;
            }
            if (n=="windowbg4") {
                return SpriteName.WindowBg4;
            }
            // "border1" sits among the window keys and returns Border1, value 191.
            if (n=="border1") {
                return SpriteName.Border1;
            }
            if (n=="windowbg5") {
                return SpriteName.WindowBg5;
            }
            if (n=="windowbg7") {
                return SpriteName.WindowBg7;
            }
            if (n=="windowbg8") {
                return SpriteName.WindowBg8;
            }
            if (n=="windowbg9") {
                return SpriteName.WindowBg9;
            }
            // Trace for "levelbriefingico1": it matches on test 197 and returns LevelBriefingIco1,
            // value 196. "levelbriefingico10" is a different string that matches only its own
            // branch, nine tests later, returning 205.
            if (n=="levelbriefingico1") {
                return SpriteName.LevelBriefingIco1;
            }
            if (n=="levelbriefingico2") {
                return SpriteName.LevelBriefingIco2;
            }
            if (n=="levelbriefingico3") {
                return SpriteName.LevelBriefingIco3;
            }
            if (n=="levelbriefingico4") {
                return SpriteName.LevelBriefingIco4;
            }
            if (n=="levelbriefingico5") {
                return SpriteName.LevelBriefingIco5;
            }
            if (n=="levelbriefingico6") {
                return SpriteName.LevelBriefingIco6;
            }
            if (n=="levelbriefingico7") {
                return SpriteName.LevelBriefingIco7;
            }
            if (n=="levelbriefingico8") {
                return SpriteName.LevelBriefingIco8;
            }
            if (n=="levelbriefingico9") {
                return SpriteName.LevelBriefingIco9;
            }
            if (n=="levelbriefingico10") {
                return SpriteName.LevelBriefingIco10;
            }
            if (n=="levelbriefingico11") {
                return SpriteName.LevelBriefingIco11;
            }
            if (n=="levelbriefingico12") {
                return SpriteName.LevelBriefingIco12;
            }
            if (n=="levelbriefingico13") {
                return SpriteName.LevelBriefingIco13;
            }
            if (n=="levelbriefingico14") {
                return SpriteName.LevelBriefingIco14;
            }
            if (n=="levelbriefingico15") {
                return SpriteName.LevelBriefingIco15;
            }
            if (n=="levelbriefingico16") {
                return SpriteName.LevelBriefingIco16;
            }
            if (n=="levelbriefingico17") {
                return SpriteName.LevelBriefingIco17;
            }
            if (n=="levelbriefingico18") {
                return SpriteName.LevelBriefingIco18;
            }
            if (n=="levelbriefingico19") {
                return SpriteName.LevelBriefingIco19;
            }
            if (n=="levelbriefingico20") {
                return SpriteName.LevelBriefingIco20;
            }
            if (n=="levelbriefingico21") {
                return SpriteName.LevelBriefingIco21;
            }
            if (n=="levelbriefingico22") {
                return SpriteName.LevelBriefingIco22;
            }
            if (n=="levelbriefingico23") {
                return SpriteName.LevelBriefingIco23;
            }
            if (n=="levelbriefingico24") {
                return SpriteName.LevelBriefingIco24;
            }
            if (n=="levelbriefingico25") {
                return SpriteName.LevelBriefingIco25;
            }
            if (n=="levelbriefingico26") {
                return SpriteName.LevelBriefingIco26;
            }
            if (n=="levelbriefingico27") {
                return SpriteName.LevelBriefingIco27;
            }
            if (n=="levelbriefingico28") {
                return SpriteName.LevelBriefingIco28;
            }
            if (n=="levelbriefingico29") {
                return SpriteName.LevelBriefingIco29;
            }
            if (n=="levelbriefingico30") {
                return SpriteName.LevelBriefingIco30;
            }
            if (n=="levelbriefingico31") {
                return SpriteName.LevelBriefingIco31;
            }
            if (n=="levelbriefingico32") {
                return SpriteName.LevelBriefingIco32;
            }
            if (n=="levelbriefingico33") {
                return SpriteName.LevelBriefingIco33;
            }
            if (n=="levelbriefingico34") {
                return SpriteName.LevelBriefingIco34;
            }
            if (n=="levelbriefingico35") {
                return SpriteName.LevelBriefingIco35;
            }
            if (n=="levelbriefingico36") {
                return SpriteName.LevelBriefingIco36;
            }
            if (n=="levelbriefingico37") {
                return SpriteName.LevelBriefingIco37;
            }
            if (n=="levelbriefingico38") {
                return SpriteName.LevelBriefingIco38;
            }
            if (n=="levelbriefingico39") {
                return SpriteName.LevelBriefingIco39;
            }
            if (n=="levelbriefingico40") {
                return SpriteName.LevelBriefingIco40;
            }
            if (n=="levelbriefingico41") {
                return SpriteName.LevelBriefingIco41;
            }
            if (n=="levelbriefingico42") {
                return SpriteName.LevelBriefingIco42;
            }
            if (n=="levelbriefingico43") {
                return SpriteName.LevelBriefingIco43;
            }
            if (n=="levelbriefingico44") {
                return SpriteName.LevelBriefingIco44;
            }
            if (n=="levelbriefingico45") {
                return SpriteName.LevelBriefingIco45;
            }
            if (n=="levelbriefingico46") {
                return SpriteName.LevelBriefingIco46;
            }
            if (n=="levelbriefingico47") {
                return SpriteName.LevelBriefingIco47;
            }
            if (n=="levelbriefingico48") {
                return SpriteName.LevelBriefingIco48;
            }
            if (n=="levelbriefingico49") {
                return SpriteName.LevelBriefingIco49;
            }
            if (n=="levelbriefingico50") {
                return SpriteName.LevelBriefingIco50;
            }
            // "windowbg10" is tested after all fifty briefing keys, on test 247, and returns
            // WindowBg10 with value 246.
            if (n=="windowbg10") {
                return SpriteName.WindowBg10;
            }
            // For the R-prefixed keys, "rbg1" returns 247 and the rest follow one per value up to
            // "rtab1".
            if (n=="rbg1") {
                return SpriteName.Rbg1;
            }
            if (n=="rbg2") {
                return SpriteName.Rbg2;
            }
            if (n=="rbg3") {
                return SpriteName.Rbg3;
            }
            if (n=="rbgcroll0") {
                return SpriteName.RbgCroll0;
            }
            if (n=="rbtn0") {
                return SpriteName.Rbtn0;
            }
            if (n=="rbtn1") {
                return SpriteName.Rbtn1;
            }
            if (n=="rbtn2") {
                return SpriteName.Rbtn2;
            }
            if (n=="rcheck1") {
                return SpriteName.Rcheck1;
            }
            if (n=="rdbtnbg0") {
                return SpriteName.RdBtnBg0;
            }
            if (n=="rdbtnbg1") {
                return SpriteName.RdBtnBg1;
            }
            if (n=="rdrop1") {
                return SpriteName.Rdrop1;
            }
            if (n=="rscrollbtn0") {
                return SpriteName.RScrollBtn0;
            }
            if (n=="rscrollbtn1") {
                return SpriteName.RScrollBtn1;
            }
            if (n=="rscrollbtn2") {
                return SpriteName.RScrollBtn2;
            }
            // RSmallBtn0 to RSmallBtn13 return 261 to 274. "rsmallbtn1" and "rsmallbtn10" to
            // "rsmallbtn13" share a prefix, but each matches only itself.
            if (n=="rsmallbtn0") {
                return SpriteName.RSmallBtn0;
            }
            if (n=="rsmallbtn1") {
                return SpriteName.RSmallBtn1;
            }
            if (n=="rsmallbtn2") {
                return SpriteName.RSmallBtn2;
            }
            if (n=="rsmallbtn3") {
                return SpriteName.RSmallBtn3;
            }
            if (n=="rsmallbtn4") {
                return SpriteName.RSmallBtn4;
            }
            if (n=="rsmallbtn5") {
                return SpriteName.RSmallBtn5;
            }
            if (n=="rsmallbtn6") {
                return SpriteName.RSmallBtn6;
            }
            if (n=="rsmallbtn7") {
                return SpriteName.RSmallBtn7;
            }
            if (n=="rsmallbtn8") {
                return SpriteName.RSmallBtn8;
            }
            if (n=="rsmallbtn9") {
                return SpriteName.RSmallBtn9;
            }
            if (n=="rsmallbtn10") {
                return SpriteName.RSmallBtn10;
            }
            if (n=="rsmallbtn11") {
                return SpriteName.RSmallBtn11;
            }
            if (n=="rsmallbtn12") {
                return SpriteName.RSmallBtn12;
            }
            if (n=="rsmallbtn13") {
                return SpriteName.RSmallBtn13;
            }
            if (n=="rtab0") {
                return SpriteName.RTab0;
            }
            // The last test, the 277th, returns RTab1 (276). Every unknown string also goes
            // through all 277 tests before reaching the throw.
            if (n=="rtab1") {
                return SpriteName.RTab1;
            }
            
            // Reached by null and by any string equal to none of the keys, including keys with
            // other casing or extra spaces; no default member is returned. The message appends n
            // to "wrong enum value: ". Concatenating null adds nothing, so a null argument gives a
            // message that ends right after the colon and space.
            throw new ModuleConfigException("wrong enum value: "+n);
        }
    }
}
