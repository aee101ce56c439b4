/*
 * Keeps a per-user history of up to 20 battle results in a binary file under the persistent data
 * path. SaveorUpdate builds a ResultSaveStruct from a finished battle plus the current game state
 * and reloads the stored list into the shared static savedResultData. It then deletes the file,
 * drops any entry with the same battle ID, ranks the new entry and writes the whole list back.
 * resultCount is the rank: the newest entry holds the smallest value, and in a full list the
 * oldest holds 20. WriteResults and ReadResults must keep the same field order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Collections.Generic;
using NordaVel.Structs;
using NordaVel.NetworkInterface;
using NordaVel.Game;


namespace NordaVel.Helpers
{
    /// <summary>
    /// One saved battle result: strings default to empty, oppName to "Default", stats to empty
    /// dictionaries and oppImage to null, and resultCount stays 0 until SaveorUpdate ranks it.
    /// </summary>
    [Serializable]
    public class ResultSaveStruct
    {
        public string unique_BattleID;
        public string oppPlayerId;
        public string oppName;
        public string trophyChange;
        public string resultText;
        public byte[] oppImage;
        public Dictionary<string, int> myStats;
        public Dictionary<string, int> oppStats;
        public string myScore;
        public string oppScore;
        public string oppTrophy;
        public string myTrophy;
        public int resultCount;

        public ResultSaveStruct()
        {
            unique_BattleID = string.Empty;
            oppPlayerId = string.Empty;
            resultText= string.Empty;
            oppName = "Default";
            oppTrophy = string.Empty;
            myTrophy = string.Empty;
            resultCount = 0;
            oppImage = null;
            myStats = new Dictionary<string, int>();
            oppStats = new Dictionary<string, int>();
            myScore = string.Empty;
            oppScore = string.Empty;
            trophyChange = string.Empty;
        }
    }

    public static class SaveLoadUpdateData
    {

        /// <summary>
        /// Shared by SaveorUpdate and Load; Load replaces its contents, so it reflects only the
        /// file loaded last.
        /// </summary>
        public static List<ResultSaveStruct> savedResultData = new List<ResultSaveStruct>();

        #region Edit the data with the sprite to a Texture2D
        /// <summary>
        /// A sprite cut from a larger texture (its rect width differs from the texture width) has
        /// its pixels copied into a new texture of the sprite's size; otherwise the sprite's own
        /// texture is returned. GetPixels needs the source texture to be readable.
        /// </summary>
        public static Texture2D textureFromSprite(Sprite sprite)
        {
            if (sprite.rect.width != sprite.texture.width)
            {
                Texture2D newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
                Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x,
                (int)sprite.textureRect.y,
                (int)sprite.textureRect.width,
                (int)sprite.textureRect.height);
                newText.SetPixels(newColors);
                newText.Apply();
                return newText;
            }
            else
                return sprite.texture;
        }
        #endregion

        #region Edit the Data to save it
        public static void SaveorUpdate(NordaVelResultStruct dataToUpdate)
        {
            try
            {
                ResultSaveStruct newresult = new ResultSaveStruct();
                newresult.unique_BattleID = dataToUpdate.unique_ID;

                Sprite CurrentOppPic = GamePlayUI.Instance.opponentPlayerSprite;
                Texture2D tex = textureFromSprite(CurrentOppPic);
                newresult.oppImage = tex.EncodeToPNG();

                newresult.oppName = GameManager.Instance.opponentGameInfo.contact.FriendName;
                // The trophy fields hold each player's total chips as text.
                newresult.oppTrophy = MelvizoDemoGame.getInstance().OpponentPlayer().getTotalChips() + "";
                newresult.myTrophy = MelvizoDemoGame.getInstance().myPlayer().getTotalChips() + ""; ;

                // A win amount without a minus sign gets a plus sign: "50" becomes "+50", while
                // "-30" stays as is.
                if (!dataToUpdate.m_winAmount.Contains("-"))
                {
                    newresult.trophyChange = "+" + dataToUpdate.m_winAmount;
                }
                else
                {
                    newresult.trophyChange = dataToUpdate.m_winAmount;


                }

                // Any non-empty draw value marks a draw before the winner is checked.
                if (!string.IsNullOrEmpty(dataToUpdate.draw))
                {
                    newresult.resultText = "Draw";
                }
                else
                {
                    if (MainApp.m_mainApp.isCurrentUser(dataToUpdate.m_winnerPlayerId))
                        newresult.resultText = "Victory";
                    else
                        newresult.resultText = "Defeat";
                }

                foreach (NordaVelPlayerStruct playerStRuct in dataToUpdate.m_players)
                {
                    if (MainApp.m_mainApp.isCurrentUser(playerStRuct.m_playerId))
                    {
                        newresult.myScore = playerStRuct.m_score;
                        foreach (cardInfoStruct cardusedStruct in playerStRuct.cardUsedInfo)
                        {
                            // Hand names are lowercased with spaces removed, so "Pure Sequence" is
                            // keyed as "puresequence"; a repeated name keeps the last count.
                            string cardname = cardusedStruct.hand_Name.Replace(" ", string.Empty).ToLower();
                            if (newresult.myStats.ContainsKey(cardname))
                            {
                                newresult.myStats.Remove(cardname);
                            }
                            newresult.myStats.Add(cardname, cardusedStruct.usedCount);
                        }

                    }
                    else
                    {
                        // Every player who is not the current user writes these fields, so with
                        // several opponents the last one wins.
                        newresult.oppPlayerId = playerStRuct.m_playerId;
                        newresult.oppScore = playerStRuct.m_score;
                        foreach (cardInfoStruct cardusedStruct in playerStRuct.cardUsedInfo)
                        {
                            string cardname = cardusedStruct.hand_Name.Replace(" ", string.Empty).ToLower();
                            if (newresult.oppStats.ContainsKey(cardname))
                            {
                                newresult.oppStats.Remove(cardname);
                            }
                            newresult.oppStats.Add(cardname, cardusedStruct.usedCount);
                        }
                    }
                }
                #region Saving part

                // Each user gets one file, named from the user's FriendId.
                string fileName = "savedResultsData_" + MainApp.m_mainApp.CurrentUser.FriendId + ".gd";

                #region Load data from the object
                Load(fileName);
                #endregion



                #region Remove The File
                if (File.Exists(Path.Combine(Application.persistentDataPath, fileName)))
                {
                    // Because the file is deleted before the rewrite below, an exception in
                    // between leaves no file on disk, and the loaded list exists only in memory.
                    File.Delete(Path.Combine(Application.persistentDataPath, fileName));
                }
                #endregion


                #region Maintaining the result count 
                for (int i = 0; i < savedResultData.Count; i++)
                {
                    ResultSaveStruct temp = savedResultData[i];
                    if (temp.unique_BattleID.Equals(newresult.unique_BattleID))
                    {
                        savedResultData.Remove(temp);
                        // Newer entries move up one so the ranks stay contiguous up to 20.
                        foreach (ResultSaveStruct other in savedResultData)
                        {
                            if (other.resultCount < temp.resultCount)
                                other.resultCount++;
                        }
                        // Stepping back re-checks the index that now holds the entry after the
                        // removed one.
                        i--;
                    }
                }
                // An empty list gives the first result rank 20; with three entries ranked 20, 19
                // and 18, the new one gets 17. If the loaded list holds more than 20 entries,
                // neither branch runs and the new result is not stored.
                if (savedResultData.Count < 20)
                {
                    newresult.resultCount = 20 - savedResultData.Count;
                    savedResultData.Add(newresult);
                }
                else if (savedResultData.Count == 20)
                {
                    // In a full list the entry ranked 20, which is the oldest, is dropped and
                    // every other rank rises by one, which frees rank 1 for the new entry: 20 - 19
                    // = 1.
                    for (int i = 0; i < savedResultData.Count; i++)
                    {
                        ResultSaveStruct temp = savedResultData[i];
                        if (temp.resultCount == 20)
                        {
                            savedResultData.Remove(temp);
                            i--;
                        }
                        else
                        {
                            temp.resultCount++;
                        }
                    }
                    newresult.resultCount = 20 - savedResultData.Count;
                    savedResultData.Add(newresult);
                }
                #endregion



                #region Sending back the result to the object
                // Writes the whole list, not just the new entry.
                FileStream saveFile = System.IO.File.Create(Path.Combine(Application.persistentDataPath, fileName));
                WriteResults(saveFile, savedResultData);
                saveFile.Close();
                #endregion

                #endregion

            }
            catch (Exception e)
            {
                // Any error in building, loading or writing is passed to the app's exception
                // handler instead of being thrown to the caller.
                MainApplication.mApp.HandleException(e.ToString());
            }
        }

        #endregion

        #region Load the file
        public static void Load(string fileName)
        {
            try
            {
                if (savedResultData == null)
                    savedResultData = new List<ResultSaveStruct>();
                // The list is cleared even when no file exists, so a missing file means an empty
                // history.
                savedResultData.Clear();
                if (File.Exists(Path.Combine(Application.persistentDataPath, fileName)))
                {
                    FileStream file = File.Open(Path.Combine(Application.persistentDataPath, fileName), FileMode.Open);
                    savedResultData = ReadResults(file);
                    file.Close();
                }


            }
            catch (Exception e)
            {
                // Unreadable data, such as a truncated file, empties the list and deletes the
                // file, so the next save starts fresh.
                savedResultData.Clear();
                if (File.Exists(Path.Combine(Application.persistentDataPath, fileName)))
                {
                    File.Delete(Path.Combine(Application.persistentDataPath, fileName));
                }
            }
        }
        #endregion

        #region Result file format
        /// <summary>
        /// Written first and checked first on read; a file whose first four bytes differ loads as
        /// empty.
        /// </summary>
        const int RESULTS_FILE_MARKER = 0x47524553;

        static void WriteResults(Stream stream, List<ResultSaveStruct> results)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(RESULTS_FILE_MARKER);
            // Layout: the marker, the record count, then for each record five strings, the image
            // length and bytes, two stats blocks, four more strings and the int rank.
            writer.Write(results.Count);
            foreach (ResultSaveStruct result in results)
            {
                WriteString(writer, result.unique_BattleID);
                WriteString(writer, result.oppPlayerId);
                WriteString(writer, result.oppName);
                WriteString(writer, result.trophyChange);
                WriteString(writer, result.resultText);
                // -1 marks a null image, so a null round-trips separately from an empty array.
                writer.Write(result.oppImage == null ? -1 : result.oppImage.Length);
                if (result.oppImage != null)
                    writer.Write(result.oppImage);
                WriteStats(writer, result.myStats);
                WriteStats(writer, result.oppStats);
                WriteString(writer, result.myScore);
                WriteString(writer, result.oppScore);
                WriteString(writer, result.oppTrophy);
                WriteString(writer, result.myTrophy);
                writer.Write(result.resultCount);
            }
            writer.Flush();
        }

        static List<ResultSaveStruct> ReadResults(Stream stream)
        {
            List<ResultSaveStruct> results = new List<ResultSaveStruct>();
            BinaryReader reader = new BinaryReader(stream);
            // A mismatched marker returns an empty list without throwing, and the next save then
            // overwrites the file.
            if (reader.ReadInt32() != RESULTS_FILE_MARKER)
                return results;
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ResultSaveStruct result = new ResultSaveStruct();
                result.unique_BattleID = ReadString(reader);
                result.oppPlayerId = ReadString(reader);
                result.oppName = ReadString(reader);
                result.trophyChange = ReadString(reader);
                result.resultText = ReadString(reader);
                int imageLength = reader.ReadInt32();
                // Mirrors the -1 length written for a null image.
                result.oppImage = imageLength < 0 ? null : reader.ReadBytes(imageLength);
                result.myStats = ReadStats(reader);
                result.oppStats = ReadStats(reader);
                result.myScore = ReadString(reader);
                result.oppScore = ReadString(reader);
                result.oppTrophy = ReadString(reader);
                result.myTrophy = ReadString(reader);
                result.resultCount = reader.ReadInt32();
                results.Add(result);
            }
            return results;
        }

        static void WriteString(BinaryWriter writer, string value)
        {
            // The leading bool lets null round-trip separately from an empty string; BinaryWriter
            // then writes the string with a length prefix.
            writer.Write(value != null);
            if (value != null)
                writer.Write(value);
        }

        static string ReadString(BinaryReader reader)
        {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        static void WriteStats(BinaryWriter writer, Dictionary<string, int> stats)
        {
            // Uses the same -1 convention as the image length: a null dictionary is stored as
            // count -1 with no pairs.
            writer.Write(stats == null ? -1 : stats.Count);
            if (stats == null)
                return;
            foreach (KeyValuePair<string, int> stat in stats)
            {
                writer.Write(stat.Key);
                writer.Write(stat.Value);
            }
        }

        static Dictionary<string, int> ReadStats(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            Dictionary<string, int> stats = new Dictionary<string, int>();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                // Uses indexer assignment rather than Add, so a repeated key keeps its last value
                // instead of throwing.
                stats[key] = reader.ReadInt32();
            }
            return stats;
        }
        #endregion
    }
}
