/*
 * Runs a scripted tutorial as a chain of typed player speech lines and on-screen guide steps,
 * moved forward by delays, by the next button, or by gameplay events reported through
 * Tutorial_Signal. Player_Say types speechText[speechCount] and then, depending on the index,
 * chains another line, calls Show_Guide, or arms a flag in actionNum and waits. Show_Guide runs
 * its step's setup, shows guideText[guideCount] and may arm further flags or turn on highlight
 * objects. Tutorial_Setting must be called first: it supplies the Player and PlayManager, sets
 * both luck values to -1 and starts the first line. The exit signal restores the luck values and
 * marks the tutorial ended.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using TMPro;
using System;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Lines typed by Player_Say and indexed by speechCount, so the array must hold every index the
    /// speech chain reaches.
    /// </summary>
    [SerializeField]
    private string[] speechText;
    /// <summary>
    /// Texts shown by Show_Guide and indexed by guideCount, with one entry per guide step.
    /// </summary>
    [SerializeField]
    private string[] guideText;
    [SerializeField]
    private GameObject guide;
    [SerializeField]
    private GameObject nextButton;
    /// <summary>
    /// Highlight objects that are turned on when a step asks the player to use that UI element and
    /// turned off when the matching signal arrives.
    /// </summary>
    [SerializeField]
    private GameObject invenCheck;
    [SerializeField]
    private GameObject flashlightCheck;
    [SerializeField]
    private GameObject durabilityCheck;
    [SerializeField]
    private GameObject healthCheck;
    [SerializeField]
    private GameObject pickUpgradeCheck;
    [SerializeField]
    private GameObject pickStateCheck;
    [SerializeField]
    private GameObject durabilityButtonCheck;
    [SerializeField]
    private GameObject progressUICheck;
    [SerializeField]
    private TextMeshProUGUI guideTmp;

    private PlayManager playmanagerScript;
    private Player playerScript;
    /// <summary>
    /// speechCount and guideCount pick the next entry of speechText and guideText. Each advances by
    /// one per line or step, except that the webstop signal sets speechCount to 14.
    /// </summary>
    private int speechCount;
    private int guideCount;
    private int breakCount;
    /// <summary>
    /// Each index is armed by one speech or guide step and cleared by the signal that completes it;
    /// the array has 27 entries, 0 to 26.
    /// </summary>
    private bool[] actionNum; // 단계에 따라 다른 반응이 일어나게끔 분류하는 bool 배열

    /// <summary>
    /// Decides what the guide button advances: true starts the next speech line, and false starts
    /// the next guide step.
    /// </summary>
    private bool isTalk;
    /// <summary>
    /// isUpgrade, isDurability and useBattery are set by guide steps and exposed through properties
    /// so other components can read or clear them.
    /// </summary>
    private bool isUpgrade;
    private bool isDurability;
    private bool useBattery;


    private string whatItem;
    private string whatmonster;
    private string nowitem;

    /// <summary>
    /// Luck values saved in Tutorial_Setting and written back to the player on the exit signal.
    /// </summary>
    private float itemValue;
    private float monsterValue; 

    void Awake()
    {
        isTalk = true;
        speechCount = 0;
        guideCount = 0;
        breakCount = 0;
        // One flag per tutorial step, all false until a step arms them.
        actionNum = new bool[27];

        whatItem = "battery";
        whatmonster = "spider";
    }

    /// <summary>
    /// Waits time seconds, clears the speech bubble and guide text, then types
    /// speechText[speechCount] one character every 0.08 seconds through Player.Say. After that, the
    /// switch on speechCount picks the follow-up: chain another line, open a guide step, or arm an
    /// actionNum flag and let play continue.
    /// </summary>
    async UniTaskVoid Player_Say(float time)
    {
        string sentence = "";

        await UniTask.Delay(TimeSpan.FromSeconds(time));

        playerScript.Say("");

        guideTmp.text = "";
        

        for(int i=0; i< speechText[speechCount].Length; i++)
        {
            sentence += speechText[speechCount][i];

            playerScript.Say(sentence);

            await UniTask.Delay(TimeSpan.FromSeconds(0.08f));
        }
        

        // Every handled case increments speechCount. An index with no case, such as 13 or any
        // value from 26 up, ends the line with no follow-up and leaves the count unchanged.
        switch(speechCount)
        {
            // Player_Say(3) starts before speechCount++. This works because the new call reads
            // speechCount only after its three-second delay, by which time the count has already
            // been increased.
            case 0:
                Player_Say(3).Forget();
                speechCount++;
                break;
            case 1:
                Show_Guide().Forget();
                speechCount++;
                break;
            case 2:
                Player_Say(3).Forget();
                speechCount++;
                break;
            case 3:
                Show_Guide().Forget();
                speechCount++;
                break;
            // Arms the battery pickup: ItemLuck is set to 2 and NoBreak to false until the itemget
            // signal for a battery clears actionNum[2] and sets ItemLuck back to -1.
            case 4:
                playerScript.ItemLuck = 2;
                playerScript.NoBreak = false;
                actionNum[2] = true;
                speechCount++;
                break;
            case 5:
                Show_Guide().Forget();
                speechCount++;
                break;
            // actionNum[6] is cleared by whichever of the move or bomb signals arrives first.
            case 6:
                actionNum[6] = true;
                playerScript.NoBreak = false;
                speechCount++;
                break;
            case 7:
                Show_Guide().Forget();
                speechCount++;
                break;
            case 8:
                Show_Guide().Forget();
                speechCount++;
                break;
            case 9:
                playerScript.ItemLuck = 2;
                playerScript.NoBreak = false;
                actionNum[7] = true;
                speechCount++;
                break;
            case 10:
                Show_Guide().Forget();
                speechCount++;
                break;
            // Arms the monster step: the monsterspawn signal clears actionNum[8], sets IsAttack
            // and returns MonsterLuck to -1.
            case 11:
                actionNum[8] = true;
                playerScript.NoBreak = false;
                playerScript.MonsterLuck = 2;

                speechCount++;
                break;
            case 12:
                Show_Guide().Forget();
                speechCount++;
                break;
            case 14:
                Show_Guide().Forget();
                speechCount++;
                break;
            // Here the counter is increased before the chained call, so the next line typed is 16.
            case 15:
                speechCount++;
                Player_Say(2.5f).Forget();
                break;
            case 16:
                Show_Guide().Forget();
                speechCount++;
                break;
            case 17:
                playerScript.ItemLuck = 2;
                playerScript.NoBreak = false;
                actionNum[15] = true;
                speechCount++;
                break;
            case 18:
                speechCount++;
                Player_Say(2.5f).Forget();
                break;
            case 19:
                Show_Guide().Forget();
                speechCount++;
                break;
            case 20:
                Show_Guide().Forget();
                speechCount++;
                break;
            case 21:
                playerScript.ItemLuck = 2;
                playerScript.NoBreak = false;
                actionNum[19] = true;
                speechCount++;
                break;
            case 22:
                Show_Guide().Forget();
                speechCount++;
                break;
            // Arms actionNum[22]: while it is set, spawns set NoBreak back to true, and the
            // monster's death arms the riceball pickup.
            case 23:
                playerScript.MonsterLuck = 2;
                actionNum[22] = true;
                playerScript.NoBreak = false;
                speechCount++;
                break;
            case 24:
                Show_Guide().Forget();
                speechCount++;
                break;
            case 25:
                Show_Guide().Forget();
                speechCount++;
            break;


        }

    }

    /// <summary>
    /// Runs the setup for guide step guideCount, most steps after a 1.5 second pause. It then
    /// clears the speech bubble, shows the guide panel with guideText[guideCount] and increases
    /// guideCount. The count is read on entry and increased only at the end, after any delay.
    /// </summary>
    async UniTaskVoid Show_Guide()
    {
        switch(guideCount)
        {
            // Step 0 sets IsAttack to false and arms actionNum[0] for the move signal.
            case 0:
                await UniTask.Delay(TimeSpan.FromSeconds(1.5f)); 
                playerScript.IsAttack = false;
                actionNum[0] = true;
                break;
            	case 1:
                await UniTask.Delay(TimeSpan.FromSeconds(1.5f)); 
                playerScript.NoBreak = false;
                actionNum[1] = true;
                break;
            	case 2:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f)); 
                    actionNum[3] = true;
                    invenCheck.SetActive(true);
                    break;
            	// Step 3 has no delay because it follows straight from the battery item click.
            	case 3:
                    actionNum[4] = true;
                    useBattery = true;
                    invenCheck.SetActive(false);
                    break;
            	case 4:
                    actionNum[5] = true;
                    flashlightCheck.SetActive(true);
                    break;
            	// Showing nextButton hands control to the guidebutton signal, which runs
            	// Player_Say or Show_Guide depending on isTalk at that moment.
            	case 5:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    nextButton.SetActive(true);                    
                    break;
            	case 6:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    nextButton.SetActive(true);
                    durabilityCheck.SetActive(true);
                    break;
                case 7:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    // Arms actionNum[14] for the shootpaintgun signal, which opens step 8.
                    actionNum[14] = true;
                    playerScript.NoCheck = false;
                    isTalk = false;
                    break;
                case 8:
                    isTalk = true;
                    nextButton.SetActive(true);
                    break;
            	case 9:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    isTalk = false;
                    nextButton.SetActive(true);
                    break;
                case 10:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    nextButton.SetActive(true);
                    healthCheck.SetActive(true);
                    break;
                case 11:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    isTalk = true;
                    actionNum[9] = true;
                    playerScript.IsAttack = false;
                    healthCheck.SetActive(false);
                    break;
                case 12:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    nextButton.SetActive(true);
                    isTalk = false;
                    break;
                case 13:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    playerScript.IsAttack = false;
                    isTalk = true;
                    actionNum[11] = true;
                    break;
                case 14:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    nextButton.SetActive(true);
                    isTalk = false;
                    break;
                // Upgrade step: the pickbutton signal clears actionNum[12] and arms actionNum[13],
                // and pickupgrade then clears isUpgrade and opens step 16.
                case 15:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    pickUpgradeCheck.SetActive(true);
                    isUpgrade = true;
                    actionNum[12] = true;
                    break;
                case 16:
                    isTalk = true;
                    nextButton.SetActive(true);
                    pickStateCheck.SetActive(true);
                    break;
                case 17:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    isTalk = false;
                    nextButton.SetActive(true);
                    break;
                // The durability restore needs both actionNum[16] and isDurability, so if other
                // code clears Durability first, the signal is ignored.
                case 18:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    isTalk = false;
                    actionNum[16] = true;
                    isDurability = true;
                    durabilityButtonCheck.SetActive(true);
                    break;
                case 19:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    actionNum[17] = true;
                    break;
                case 20:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    actionNum[18] = true;
                    break;
                case 21:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    invenCheck.SetActive(true);
                    actionNum[20] = true;
                    break;
                case 22:
                    actionNum[21] = true;
                    break;
                case 23:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    invenCheck.SetActive(true);
                    actionNum[24] = true;
                    break;
                // This step has no delay because it follows straight from the riceball click; it
                // sets NowEat and then waits for the eat signal.
                case 24:
                    playerScript.NowEat = true;
                    actionNum[25] = true;
                    break;
                case 25:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    nextButton.SetActive(true);
                    
                    isTalk = false;
                    progressUICheck.SetActive(true);
                    break;
                // Final step: arms actionNum[26] so the exit signal can end the tutorial.
                case 26:
                    await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
                    progressUICheck.SetActive(false);
                    playerScript.NoBreak = false;
                    actionNum[26] = true;
                    break;
        }

        playerScript.Say("");

        guide.SetActive(true);

        // Throws if guideText has fewer than guideCount + 1 entries.
        guideTmp.text = guideText[guideCount];
        
        guideCount++;
    }

    public void Tutorial_Setting(Player ps, PlayManager pms)
    {
        playmanagerScript = pms;
        playerScript = ps;
        itemValue = playerScript.ItemLuck;
        monsterValue = playerScript.MonsterLuck;
        playerScript.ItemLuck = -1;
        playerScript.MonsterLuck = -1; // 여기선 monsterluck도 -1시킬 것

        Player_Say(0).Forget();
    }

    /// <summary>
    /// Receives gameplay events by name, and each state block is checked independently. Within a
    /// block the first armed flag wins, is cleared, and the tutorial moves on by a speech line or
    /// guide step. Unknown names, and events whose flag is not armed, do nothing, except break,
    /// which is always counted, and guidebutton, which always acts.
    /// </summary>
    public void Tutorial_Signal(string state)
    {
        if(state == "move")
        {
            // The three move-driven steps are tried in order, and only one of them fires per
            // signal.
            if(actionNum[0])
            {
                actionNum[0] = false;
                Player_Say(2).Forget();
            }
            else if(actionNum[6])
            {
                actionNum[6] = false;
                Player_Say(2).Forget();
            }
            else if(actionNum[11])
            {
                actionNum[11] = false;
                Player_Say(2).Forget();
            }
        }

        if(state == "break")
        {
            // Counted on every break, whether or not a step is armed.
            breakCount++;
            if(actionNum[1])
            {
                playerScript.NoBreak = true;
                actionNum[1] = false;
                Player_Say(0).Forget();
            }
            else if(actionNum[2] || actionNum[6] || actionNum[7] || actionNum[8] || actionNum[15] || actionNum[19] || actionNum[23])
            {
                playerScript.NoBreak = true;
            }
        }

        // nowitem must be set through NowItem before this signal, and picking up a different item
        // leaves the step armed.
        if(state == "itemget")
        {
            if(actionNum[2] && nowitem == "battery")
            {
                actionNum[2] = false;
                playerScript.ItemLuck = -1;
                Player_Say(0.7f).Forget();
            }
            else if(actionNum[7] && nowitem == "paintgun")
            {
                actionNum[7] = false;
                playerScript.ItemLuck = -1;
                Player_Say(0.7f).Forget();
            }
            else if(actionNum[15] && nowitem == "ametis")
            {
                actionNum[15] = false;
                playerScript.ItemLuck = -1;
                Show_Guide().Forget();
            }
            else if(actionNum[19] && nowitem == "knife")
            {
                actionNum[19] = false;
                playerScript.ItemLuck = -1;
                Player_Say(0.7f).Forget();
            }
            else if(actionNum[23] && nowitem == "riceball")
            {
                actionNum[23] = false;
                playerScript.ItemLuck = -1;
                Player_Say(0.7f).Forget();
            }
        }

        if(state == "shootpaintgun")
        {
            if(actionNum[14])
            {
                actionNum[14] = false;
                Show_Guide().Forget();
            }
        }

        if(state == "itemclick")
        {
            if(actionNum[3] && nowitem == "battery") // 첫번째 아이템 클릭시 안내 맨트
            {
                actionNum[3] = false;
                Show_Guide().Forget();
            }
            else if(actionNum[20] && nowitem == "knife")
            {
                actionNum[20] = false;
                invenCheck.SetActive(false);
                Show_Guide().Forget();
            }
            else if(actionNum[24] && nowitem == "riceball")
            {
                actionNum[24] = false;
                invenCheck.SetActive(false);
                Show_Guide().Forget();
            }
        }

        if(state == "usebattery")
        {
            if(actionNum[4])
            {
                actionNum[4] = false;
                Show_Guide().Forget();   
            }
        }

        if(state == "onflash")
        {
            if(actionNum[5])
            {
                actionNum[5] = false;
                flashlightCheck.SetActive(false);
                Player_Say(0).Forget();
            }
        }

        if(state == "bomb")
        {
            if(actionNum[6])
            {
                actionNum[6] = false;
                Player_Say(0.5f).Forget();
            }
        }

        // Always hides the button and its highlights, then continues with a speech line or guide
        // step depending on isTalk.
        if(state == "guidebutton")
        {
            nextButton.SetActive(false);
            durabilityCheck.SetActive(false);
            pickStateCheck.SetActive(false);
            
            if(isTalk)
                Player_Say(0.5f).Forget();
            else
                Show_Guide().Forget();
        }

        if(state == "monsterspawn")
        {
            if(actionNum[8])
            {
                actionNum[8] = false;
                playerScript.IsAttack = true;
                playerScript.MonsterLuck = -1;
                Player_Say(0.5f).Forget();
            }
            else if(actionNum[22])
            {
                playerScript.NoBreak = true;
            }
        }

        if(state == "monsterdie")
        {
            if(actionNum[9])
            {
                actionNum[9] = false;
                actionNum[10] = true;
                playerScript.MonsterLuck = -1;
            }
            else if(actionNum[22])
            {
                actionNum[22] = false;
                playerScript.MonsterLuck = -1;
                playerScript.ItemLuck = 2;
                playerScript.NoBreak = false;
                actionNum[23] = true;
            }
        }

        if(state == "webstop")
        {
            if(actionNum[10])
            {
                speechCount = 14;
                actionNum[10] = false;
                playerScript.IsAttack = true;
                Player_Say(0.5f).Forget();
            }
        }

        if(state == "pickbutton")
        {
            if(actionNum[12])
            {
                actionNum[12] = false;
                pickUpgradeCheck.SetActive(false);
                actionNum[13] = true;
            }
        }

        if(state == "pickupgrade")
        {
            if(actionNum[13])
            {
                actionNum[13] = false;
                isUpgrade = false;
                Show_Guide().Forget();
            }
        }

        if(state == "durabilityrestore")
        {
            if(actionNum[16] && isDurability)
            {
                actionNum[16] = false;
                isDurability = false;
                durabilityButtonCheck.SetActive(false);
                Player_Say(0.5f).Forget();
            }
        }

        if(state == "itemdrop")
        {
            if(actionNum[17])
            {
                actionNum[17] = false;
                Player_Say(0.5f).Forget();
            }
        }

        if(state == "invendrop")
        {
            if(actionNum[18])
            {
                actionNum[18] = false;
                Player_Say(0.5f).Forget();
            }
        }

        if(state == "weaponattack")
        {
            if(actionNum[21])
            {
                actionNum[21] = false;
                Player_Say(0.5f).Forget();
            }
        }

        if(state == "eat")
        {
            if(actionNum[25])
            {
                actionNum[25] = false;
                Player_Say(0.5f).Forget();
            }
        }

        if(state == "exit")
        {
            // Restores the luck values saved in Tutorial_Setting, hides the guide and tells
            // PlayManager the tutorial is over.
            if(actionNum[26])
            {
                actionNum[26] = false;
                playerScript.ItemLuck =itemValue;
                playerScript.MonsterLuck = monsterValue;
                guide.SetActive(false);
                guideTmp.text = "";
                playmanagerScript.TutorialEnd = true;
            }
        }
    }

    /// <summary>
    /// Plain accessors; WhatItem and WhatMonster start as battery and spider, as set in Awake.
    /// </summary>
    public string WhatItem
    {
        get{return whatItem;}
        set{whatItem = value;}
    }

    public string WhatMonster
    {
        get{return whatmonster;}
        set{whatmonster = value;}
    }

    /// <summary>
    /// The caller sets this to the item involved before sending itemget or itemclick.
    /// </summary>
    public string NowItem
    {
        get{return nowitem;}
        set{nowitem = value;}
    }

    /// <summary>
    /// Upgrade, Durability and UseBattery expose flags that guide steps 15, 18 and 3 set; isUpgrade
    /// is cleared on the pickupgrade signal.
    /// </summary>
    public bool Upgrade
    {
        get{return isUpgrade;}
        set{isUpgrade = value;}
    }

     public bool Durability
    {
        get{return isDurability;}
        set{isDurability = value;}
    }    

    public bool UseBattery
    {
        get{return useBattery;}
        set{useBattery = value;}
    }
   

}
