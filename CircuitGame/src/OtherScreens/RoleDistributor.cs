using System;
using System.Collections.Generic;/// Used for Dictionary<> and List<>
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;


using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines;

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// This class is responsible for distributing roles at the end of the level
    /// so that each player only has one role selected.
    /// </summary>
    public class RoleDistributor
    {
        public RoleTypes[] awardedRoles;
        private List<Tom> wms;

        /// <summary>
        /// A null or empty list is ignored and the previous players stay. wms is a separate list
        /// from wm, so later adds or removes on wm don't reach it.
        /// </summary>
        public void SetWormList(List<Tom> wm)
        {
            if (wm != null && wm.Count > 0)
            {
                Tom[] temp = new Tom[wm.Count];
                wm.CopyTo(temp);
                if (wms != null)
                {
                    wms.Clear();
                }
                else
                {
                    wms = new List<Tom>();
                }
                wms.AddRange(temp);
            }
        }

        /// Private constructor assures no external sources create instance
        private RoleDistributor()
        {
        }

        /// <summary>
        /// Singleton instance for the RoleDistributor object to use.
        /// </summary>
        public static RoleDistributor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RoleDistributor();
                }
                return instance;
            }
        }

        /// Singleton class only creates one instance for all to use.
        private static RoleDistributor instance;

        /// <summary>
        /// wms stays null until SetWormList gets a non-empty list, so this and CalculateRoles throw
        /// before then.
        /// </summary>
        public int PlayerCount()
        {
            return wms.Count;
        }

        /// <summary>
        /// Figures out all of the roles based on the "amount" of the level awarded
        /// </summary>
        public void CalculateRoles()
        {
            int playerCount = wms.Count; /// How many players there are (and therefore roles to choose)
            Dictionary<PlayerIndex, List<RoleTypes>> awardList = new Dictionary<PlayerIndex, List<RoleTypes>>();/// The list of roles that determines which role each player is going to get.
            // Replaced on every call; position i holds the role for wms[i].
            awardedRoles = new RoleTypes[playerCount];/// final awards based on the awardList after analyses

            /// fill the awardList with the potential roles for each player
            for (int w = 0; w < playerCount; w++)
            {
                // Slots 1 through 20 are checked and slot 0 never is, so RoleAccList must hold at
                // least 21 entries and the loop index doubles as the RoleTypes value. Only a
                // REL_SCORE above zero makes a role a candidate.
                for (int i = 1; i < 21; i++)
                {
                    if (wms[w].RoleAccList[i].REL_SCORE > 0)
                    {
                        // Keyed by playerIndex, while later steps read wms[(int)playerIndex] and
                        // look up (PlayerIndex)i for position i, so each Tom's playerIndex must
                        // equal its position in wms. A player with no role scoring above zero
                        // never gets a key.
                        if (!awardList.ContainsKey(wms[w].tomCoreInfo.playerIndex))
                        {
                            awardList.Add(wms[w].tomCoreInfo.playerIndex,new List<RoleTypes>());
                        }
                        awardList[wms[w].tomCoreInfo.playerIndex].Add((RoleTypes)i);
                    }
                }                
            }

            int wormsMoving = PlayerCount();

            /// Only continue if 2 or more players are playing
            if (wormsMoving >= 2)
            {
                // Achievement: Territory Glitcher - the Glitcher players' totals must reach at least 1000.
                if (!AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.TerritoryGlitcher))
                {
                    // The achievement totals run before the roles are distributed, so every player
                    // who has the role as a candidate adds to the sum, not only the player who
                    // ends up awarded it.
                    int armorAnchorLength = 0;
                    foreach (KeyValuePair<PlayerIndex, List<RoleTypes>> entry in awardList)
                    {
                        PlayerIndex pi = entry.Key;
                        List<RoleTypes> rolesList = entry.Value;
                        if (rolesList != null && rolesList.Contains(RoleTypes.Territory_Glitcher))
                        {
                            // Adds slot 13's Count for each such player; e.g. two Glitchers with
                            // 600 and 450 give 1050 and earn the achievement.
                            armorAnchorLength += wms[(int)pi].RoleAccList[13].Count;
                        }
                    }
                    if (armorAnchorLength >= 1000)
                    {
                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.TerritoryGlitcher);
                    }
                }

                // Survivor needs three or more players; Destroyer and Thief below need exactly
                // four.
                if (wormsMoving >= 3)
                {
                    // Achievement: Territory Survivor - at least one Survivor, and the Destroyer totals must reach at least 25.
                    if (!AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.TerritorySurvivor))
                    {
                        int countPacifists = 0;
                        int countKills = 0;
                        foreach (KeyValuePair<PlayerIndex, List<RoleTypes>> entry in awardList)
                        {
                            PlayerIndex pi = entry.Key;
                            List<RoleTypes> rolesList = entry.Value;
                            if (rolesList != null)
                            {                        
                                if (rolesList.Contains(RoleTypes.Territory_Survivor))
                                {
                                    countPacifists++;
                                }
                                if (rolesList.Contains(RoleTypes.Territory_Destroyer))
                                {
                                    countKills += wms[(int)pi].RoleAccList[10].Count;
                                }
                            }
                        }
                        // Example: one Survivor plus Destroyers with 10 and 15 in slot 10 gives
                        // 25, which is enough; with no Survivor there is no award whatever the
                        // total.
                        if (countPacifists >= 1 && countKills >= 25)
                        {
                            AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.TerritorySurvivor);
                        }
                    }

                    if (wormsMoving == 4)
                    {
                        // Achievement: Territory Destroyer - four players, the Destroyer totals must reach at least 80.
                        if (!AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.TerritoryDestroyer))
                        {
                            int countDestroyer = 0;
                            foreach (KeyValuePair<PlayerIndex, List<RoleTypes>> entry in awardList)
                            {
                                PlayerIndex pi = entry.Key;
                                List<RoleTypes> rolesList = entry.Value;
                                if (rolesList != null)
                                {
                                    if (rolesList.Contains(RoleTypes.Territory_Destroyer))
                                    {
                                        countDestroyer += wms[(int)pi].RoleAccList[10].Count;
                                    }
                                }
                            }
                            if (countDestroyer >= 80)
                            {
                                AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.TerritoryDestroyer);
                            }
                        }

                        // Achievement: Territory Thief - four players, the Thief totals must reach at least 500.
                        if (!AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.TerritoryTheif))
                        {
                            int countOilThieves = 0;
                            foreach (KeyValuePair<PlayerIndex, List<RoleTypes>> entry in awardList)
                            {
                                PlayerIndex pi = entry.Key;
                                List<RoleTypes> rolesList = entry.Value;
                                if (rolesList != null)
                                {
                                    if (rolesList.Contains(RoleTypes.Territory_Thief))
                                    {
                                        countOilThieves += wms[(int)pi].RoleAccList[14].Count;
                                    }
                                }
                            }
                            if (countOilThieves >= 500)
                            {
                                AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.TerritoryTheif);
                            }
                        }
                    }
                }
            }

            // With only one player holding candidates there is nothing to share; that list goes
            // straight to the highest-score pick below.
            if (awardList.Count > 1)
            {
                /// go through all of the players with roles to be given
                int ALcount = awardList.Count;
                // Each player is compared only with the players after it, so every pair meets
                // once. A role held by only one player is never removed, so a player can come out
                // of this with several roles left.
                for (int i = 0; i < ALcount - 1; i++)
                {
                    /// dlist = destination player's list of potential roles
                    PlayerIndex dplayerName = awardList.ElementAt(i).Key;
                    // ElementAt walks the dictionary in its enumeration order; the loops only
                    // remove items from the lists and store values back under existing keys, so
                    // positions i and j keep pointing at the same players throughout.
                    List<RoleTypes> dlist = awardList.ElementAt(i).Value;
                    // The destination list is walked from the end so that RemoveAt(w) only shifts
                    // entries already visited.
                    int dlistCount = dlist.Count;
                    
                    /// go through all of the roles on the destination player's role list
                    for (int w = dlistCount - 1; w >= 0; w--)
                    {
                        bool breakFromList = false;
                        bool decrementIndex = false;
                        /// rlist = comparsion player's list of potential roles
                        for (int j = i + 1; j < ALcount; j++)
                        {
                            if (w < 0)
                            {
                                /// the destination index ran out; log it and stop comparing for this role.
                                CommonFileRoutines.WriteToLog("PROGRAMMER NOTE: CalculateRoles() in Role Distributor has a bug that needs to be addressed.  'RCurrentIndex' < 0 for index #" + i + ".");
                                breakFromList = true;
                                break;
                            }

                            PlayerIndex rplayerName = awardList.ElementAt(j).Key;
                            List<RoleTypes> rlist = awardList.ElementAt(j).Value;
                            int rlistCount = rlist.Count;

                            /// go through all of the roles on the comparsion player's role list
                            for (int k = rlistCount - 1; k >= 0; k--)
                            {
                                /// Check if the role is in both list. If it is do the comparison.
                                bool f = (rlist[k] == dlist[w]);
                                // Roles match by value; the player with the higher REL_SCORE keeps
                                // the role and the other loses only this one entry, then the
                                // search moves on to the next comparison player.
                                if (f == true)
                                {
                                    /// use REL_SCORE because it is the score determining the "value" of the role.
                                    if (wms[(int)rplayerName].RoleAccList[(int)rlist[k]].REL_SCORE > wms[(int)dplayerName].RoleAccList[(int)dlist[w]].REL_SCORE)
                                    {
                                        /// RCurrentIndex on the destination role list is no longer a viable option 
                                        /// and must be removed and the RCurrentIndex decremented by one.
                                        dlist.RemoveAt(w);
                                        // Lowering w here and raising it again at the
                                        // decrementIndex check leaves w unchanged for the for
                                        // loop, whose own w-- then moves to the next earlier
                                        // entry. Comparisons with the remaining later players in
                                        // this pass use the lowered index.
                                        w--;
                                        /// the start of the destination list was passed, so stop comparing.
                                        if (w < 0)
                                        {
                                            // When index 0 was removed no entry is left before it;
                                            // breakFromList ends this role's comparisons, and the
                                            // for loop then stops with w below zero.
                                            breakFromList = true;
                                            break;
                                        }
                                        /// this is used to decrement the second for loop.
                                        decrementIndex = true;
                                        break;
                                    }
                                    else if (wms[(int)rplayerName].RoleAccList[(int)rlist[k]].REL_SCORE < wms[(int)dplayerName].RoleAccList[(int)dlist[w]].REL_SCORE)
                                    {
                                        /// if the comparsion list is the lower number then remove it from the comparison list and
                                        /// and remain at the same index on the destination list.
                                        rlist.RemoveAt(k);
                                        break;
                                    }
                                    else if (dlist.Count == 1 && rlist.Count > 1)
                                    {
                                        /// equal scores, but the destination has only this role left while
                                        /// the comparison has others, so the destination keeps it.
                                        rlist.RemoveAt(k);
                                        break;

                                    }
                                    else if (rlist.Count == 1 && dlist.Count > 1)
                                    {
                                        /// again, equals that is handicapped.  This time the dest has many the other list has
                                        /// only one and will as a result get awarded this job if it has a exact tie in roles.
                                        dlist.RemoveAt(w);
                                        w--;
                                        if (w < 0)
                                        {
                                            breakFromList = true;
                                            break;
                                        }
                                        decrementIndex = true;
                                        break;
                                    }
                                    else
                                    {
                                        /// they tie with no handicaps for one or the other list.  Randomly remove the role
                                        /// from either the destination or the comparison list.
                                        Random rnd = new Random();
                                        // Next(0, 2) yields 0 or 1, so each side loses the role
                                        // about half the time: 0 removes it from the comparison
                                        // player, 1 from the destination.
                                        int removeRandom = rnd.Next(0, 2);
                                        if (removeRandom == 0)
                                        {
                                            rlist.RemoveAt(k);
                                            break;
                                        }
                                        else
                                        {
                                            /// The destination loses the role; step its index back.
                                            dlist.RemoveAt(w);
                                            w--;                                                        
                                            if (w < 0)
                                            {
                                                breakFromList = true;
                                                break;
                                            }
                                            decrementIndex = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // rlist is the same list object the dictionary already holds, so this
                            // store changes nothing; the removals took effect in place.
                            awardList[rplayerName] = rlist;
                            if (breakFromList == true)
                            {
                                break;
                            }
                        }
                        if (decrementIndex == true)
                        {
                            /// If the break didn't happen from the comparison list take the decrement away and go back on top.
                            w++;
                        }
                    }
                    /// Re-save from the index of the loop the final values because they could have been altered
                    /// after all comparisons are complete.
                    awardList[dplayerName] = dlist;
                }
            }

            /// Put in the awerded roles only ONE role uniquely awarded to each player
            for (int i = 0; i < playerCount; i++)
            {
                // Also covers players whose every candidate was lost to higher-scoring players
                // during distribution.
                if (!awardList.ContainsKey((PlayerIndex)i) || awardList[(PlayerIndex)i].Count == 0)
                {
                    /// this player hasn't earned a solo-able role (or any role at all).
                    awardedRoles[i] = RoleTypes.RoleNone;
                }
                else if (awardList[(PlayerIndex)i].Count == 1)
                {
                    /// this player has one unique role to play as
                    awardedRoles[i] = (RoleTypes)awardList[(PlayerIndex)i][0];
                }
                else
                {
                    /// several roles remain, so award the one with the highest score.
                    PlayerIndex pi = (PlayerIndex)i;
                    // Every remaining role has REL_SCORE above zero, so the first one always beats
                    // this starting value and highestRoleScores is never empty at the fallback
                    // below.
                    float highestScore = -2.1474836E+09f;
                    List<RoleTypes> highestRoleScores = new List<RoleTypes>();
                    foreach (RoleTypes rt in awardList[pi])
                    {
                        /// on find a higher score than the previous one, clear the list
                        /// of whatever was in there before.
                        if (wms[i].RoleAccList[(int)rt].REL_SCORE > highestScore)
                        {
                            highestScore = wms[i].RoleAccList[(int)rt].REL_SCORE;
                            highestRoleScores.Clear();
                            highestRoleScores.Add(rt);
                        }
                        /// an equal score is added to the list of ties.
                        else if (wms[i].RoleAccList[(int)rt].REL_SCORE == highestScore)
                        {
                            highestRoleScores.Add(rt);
                        }
                    }
                    if (highestRoleScores.Count > 1)
                    {
                        /// pick one of the tied roles at random.
                        Random random = new Random();
                        // The upper bound is exclusive, so any index from 0 to Count-1 can come
                        // back; with 3 tied roles each has a one-in-three chance.
                        int whichPositionInList = random.Next(0, highestRoleScores.Count);
                        awardedRoles[i] = highestRoleScores[whichPositionInList];
                    }
                    else
                    {
                        awardedRoles[i] = highestRoleScores[0];
                    }
                }
            }

            /// since Survivor and Pacifist can be awarded multiple times - we really
            /// only want the checking done once - so set the darned Count to zero
            /// after they've been calulated.
            for (int w = 0; w < awardedRoles.Length; w++)
            {
                // This runs after the achievement totals above, so the reset never lowers them;
                // afterwards AchievedValue returns 0 for a player awarded Survivor or Pacifist.
                if (awardedRoles[w] == RoleTypes.Territory_Survivor || awardedRoles[w] == RoleTypes.Territory_Pacifist)
                {
                    wms[w].RoleAccList[(int)awardedRoles[w]].Count = 0;
                }
            }
        }

        /// <summary>
        /// Determines the role awarded to a player, recalculating it while another
        /// player has a higher score for the same role.
        /// </summary>
        /// <param name="playerIndex">the playerIndex</param>
        /// <returns>Returns the role awarded to the player</returns>
        public RoleTypes GetRoleAwarded(int playerIndex)
        {
            //default on awarding the same role to a certain player.
            RoleTypes roleToAward = wms[playerIndex].RoleAward;
            float score = wms[playerIndex].RoleAccList[(int)roleToAward].REL_SCORE;
            // Keeps recalculating while some other player's REL_SCORE for the current role is
            // higher than this player's.
            for (int i = 0; i < wms.Count; i++)
            {
                if (i == playerIndex)
                {
                    continue;
                }

                /// while another player has a higher score for the selected role,
                /// the role award is recalculated.
                while (score < wms[i].RoleAccList[(int)roleToAward].REL_SCORE)
                {
                    wms[playerIndex].CalculateRoleAwarded(true, roleToAward);
                    // This tests the role held before the recalculation; the new RoleAward is read
                    // just after, so the loop breaks here only when it entered with RoleNone.
                    if (roleToAward == RoleTypes.RoleNone)
                    {
                        break;
                    }
                    roleToAward = wms[playerIndex].RoleAward;
                    score = wms[playerIndex].RoleAccList[(int)roleToAward].REL_SCORE;
                }
            }
            return wms[playerIndex].RoleAward;
        }

        /// <summary>
        /// Sets the role awarded and value achieved on the particular level.
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <param name="role"></param>
        /// <param name="acheivedRoleValue"></param>
        public void SetRoleAward(int playerIndex, RoleTypes role, int acheivedRoleValue)
        {
            // playerIndex is the position in wms; this overwrites any award GetRoleAwarded
            // computed.
            wms[playerIndex].RoleAward = role;
            wms[playerIndex].AchievedRoleValue = acheivedRoleValue;
            return;
        }

        /// <summary>
        /// Gets the amount collected by the player for the given role.
        /// </summary>
        /// <param name="playerIndex">the player index to get the amount for</param>
        /// <param name="roleType">the role to get the amount for</param>
        public int AchievedValue(int playerIndex, int roleType)
        {
            // Returns the collected Count, not REL_SCORE; roleType is the RoleAccList slot,
            // matching the casts from RoleTypes above.
            return (wms[playerIndex].RoleAccList[roleType].Count);
        }

        public Tom GetTom(int i)
        {
            return wms[i];
        }
    }
}
