/*
 * Keeps a list of player profiles and a set of global values in profiles.txt under the persistent
 * data path, with each player's values in a separate file that is read only when first needed.
 * Value getters and setters work on the current player's values, or on the global values when no
 * player is selected. Setters only mark the data dirty, and Save writes it out. Save does nothing
 * until Reset or LoadFromFile has made the storage available.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using EditorFactories;
using HsvColorPicker.Components;
using ni.serialization;

namespace AppGlobals
{
    public class ProfileStorage
    {
        private const string ProfileFileName = "profiles.txt";

        /// <summary>
        /// Values stays null until the player's file is read or the player is created.
        /// </summary>
        private class PlayerProfile
        {
            public string Name;
            public string FileName;
            public JsonSerializer Values;
        }

        private readonly List<PlayerProfile> myPlayers = new List<PlayerProfile>();
        private JsonSerializer myGlobalValues = new JsonSerializer();
        /// <summary>
        /// -1 means no current player, so values go to the global set.
        /// </summary>
        private int myCurrentPlayerIndex = -1;
        /// <summary>
        /// Counter for file names; it never goes back, so after player0.txt and player1.txt,
        /// deleting a player still gives the next one player2.txt.
        /// </summary>
        private int myNextFileId;
        /// <summary>
        /// False until Reset or a successful load; while it is false, Save writes nothing.
        /// </summary>
        private bool myIsAvailable;
        private bool myIsDirty;

        public bool IsAvailable()
        {
            return myIsAvailable;
        }

        public void Reset()
        {
            myPlayers.Clear();
            myGlobalValues = new JsonSerializer();
            myCurrentPlayerIndex = -1;
            myNextFileId = 0;
            myIsAvailable = true;
            myIsDirty = true;
        }

        public void LoadFromFile()
        {
            // If reading the file throws, the flag stays false, so a later Save cannot overwrite a
            // file that failed to load.
            myIsAvailable = false;

            JsonSerializer file = JsonSerializer.create(getFilePath(ProfileFileName), true);

            Reset();
            myIsDirty = false;

            // A missing file leaves empty, available storage that is not dirty, so nothing is
            // written until something changes.
            if (file == null)
            {
                return;
            }

            if (!file.validate())
            {
                myIsAvailable = false;
                throw new ModuleStateException("Profile file is not valid: " + getFilePath(ProfileFileName));
            }

            JsonSerializer globalValues = file.getObject("values");
            if (globalValues != null)
            {
                myGlobalValues = globalValues;
            }

            JsonSerializer.Array players = file.getArray("players");
            if (players != null)
            {
                for (int i = 0; i < players.size(); i++)
                {
                    JsonSerializer item = players.getItem(i);
                    PlayerProfile player = new PlayerProfile();
                    // Only the name and file name are read here; values are loaded later by
                    // getPlayerValues.
                    player.Name = item.getString("name", string.Empty);
                    player.FileName = item.getString("file", string.Empty);
                    myPlayers.Add(player);
                }
            }

            // When the field is absent, the counter starts at the number of players.
            myNextFileId = file.getInt("nextFileId", myPlayers.Count);
            myCurrentPlayerIndex = file.getInt("currentPlayer", -1);

            // A current index that is out of range falls back to the first player, or to -1 when
            // there are no players.
            if (myCurrentPlayerIndex < 0 || myCurrentPlayerIndex >= myPlayers.Count)
            {
                myCurrentPlayerIndex = myPlayers.Count > 0 ? 0 : -1;
            }
        }

        public void Save(bool force)
        {
            // Writes when forced or dirty, but never while the storage is unavailable.
            if (!myIsAvailable || !(force || myIsDirty))
            {
                return;
            }

            JsonSerializer file = new JsonSerializer();
            file.add("currentPlayer", myCurrentPlayerIndex);
            file.add("nextFileId", myNextFileId);
            file.addObject("values", myGlobalValues);

            JsonSerializer.Array players = file.addArray("players");
            for (int i = 0; i < myPlayers.Count; i++)
            {
                PlayerProfile player = myPlayers[i];
                JsonSerializer item = players.addItem();
                item.add("name", player.Name);
                item.add("file", player.FileName);

                // Every player whose values are loaded has its file written again, even if nothing
                // changed; the index file is written last.
                if (player.Values != null)
                {
                    new TextFileWriter(getFilePath(player.FileName)).write(player.Values.serialize());
                }
            }

            new TextFileWriter(getFilePath(ProfileFileName)).write(file.serialize());

            myIsDirty = false;
        }

        public void setLevelActive(bool isActive)
        {
            if (!isActive)
            {
                // Leaving a level queues a save on the primary handler instead of writing at once,
                // and it writes only if something is dirty.
                Globals.PrimaryHandler.AddJob(0L, () => Save(false), "ProfileStorage.Save");
            }
        }

        public int GetPlayerCount()
        {
            return myPlayers.Count;
        }

        public string GetPlayerName(int index)
        {
            // The index is not checked, so an out-of-range index throws from the list.
            return myPlayers[index].Name;
        }

        public string GetCurrentPlayerName()
        {
            if (myCurrentPlayerIndex < 0)
            {
                return string.Empty;
            }

            return myPlayers[myCurrentPlayerIndex].Name;
        }

        public int getLoggedPlayerIndex()
        {
            return myCurrentPlayerIndex;
        }

        public bool CreatePlayer(string name)
        {
            for (int i = 0; i < myPlayers.Count; i++)
            {
                // Names are compared without regard to case, so "Ann" and "ann" cannot both exist.
                if (string.Equals(myPlayers[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            PlayerProfile player = new PlayerProfile();
            player.Name = name;
            player.FileName = "player" + myNextFileId + ".txt";
            // The new player gets an empty value set, so the Save below creates that player's
            // file.
            player.Values = new JsonSerializer();
            myNextFileId++;
            myPlayers.Add(player);

            myIsDirty = true;
            Save(false);

            Globals.Events.fireEvent(new IntPayloadChangedEvent(myPlayers.Count));

            return true;
        }

        public void DeletePlayer(int index)
        {
            PlayerProfile player = myPlayers[index];
            myPlayers.RemoveAt(index);

            string path = getFilePath(player.FileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // Deleting the current player leaves no current player, and deleting an earlier one
            // shifts the index down; for example, current 2 with player 0 deleted becomes 1.
            if (myCurrentPlayerIndex == index)
            {
                myCurrentPlayerIndex = -1;
            }
            else if (myCurrentPlayerIndex > index)
            {
                myCurrentPlayerIndex--;
            }

            myIsDirty = true;
            Save(false);

            Globals.Events.fireEvent(new IntPayloadChangedEvent(myPlayers.Count));
        }

        public void setCurrentPlayerIndex(int index)
        {
            // The index is cleared before the values are loaded, so if loading throws, no player
            // is current and values go to the global set.
            myCurrentPlayerIndex = -1;
            getPlayerValues(index);

            myCurrentPlayerIndex = index;
            myIsDirty = true;
            Save(false);

            Globals.Events.fireEvent(new IntPayloadEvent(index));
        }

        /// <summary>
        /// Reads the key through GetBool, so a missing key gives false.
        /// </summary>
        public bool hasVariable(string key)
        {
            return GetBool(key);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return getCurrentValues().getInt(key, defaultValue);
        }

        public float GetFloat(string key, float defaultValue = 0)
        {
            return getCurrentValues().getFloat(key, defaultValue);
        }

        public float GetFloat(int playerIndex, string key, float defaultValue)
        {
            // A negative player index reads from the global values.
            if (playerIndex < 0)
            {
                return myGlobalValues.getFloat(key, defaultValue);
            }

            return getPlayerValues(playerIndex).getFloat(key, defaultValue);
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            return getCurrentValues().getBool(key, defaultValue);
        }

        public string GetString(string key, string defaultValue = "")
        {
            return getCurrentValues().getString(key, defaultValue);
        }

        /// <summary>
        /// Only marks the data dirty; the value reaches disk on the next Save.
        /// </summary>
        public void SetInt(string key, int value)
        {
            getCurrentValues().add(key, value);
            myIsDirty = true;
        }

        public void SetFloat(string key, float value)
        {
            getCurrentValues().add(key, value);
            myIsDirty = true;
        }

        public void SetBool(string key, bool value)
        {
            getCurrentValues().add(key, value);
            myIsDirty = true;
        }

        public void SetString(string key, string value)
        {
            getCurrentValues().add(key, value);
            myIsDirty = true;
        }

        public bool isInternetReachable()
        {
            // Reports whether any network interface is up; it does not confirm that the internet
            // can actually be reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        private JsonSerializer getCurrentValues()
        {
            if (myCurrentPlayerIndex < 0)
            {
                return myGlobalValues;
            }

            return getPlayerValues(myCurrentPlayerIndex);
        }

        private JsonSerializer getPlayerValues(int index)
        {
            PlayerProfile player = myPlayers[index];

            if (player.Values == null)
            {
                string path = getFilePath(player.FileName);

                try
                {
                    // A missing file gives an empty value set, and a read error is wrapped with
                    // the file's path.
                    player.Values = JsonSerializer.create(path, true) ?? new JsonSerializer();
                }
                catch (Exception ex)
                {
                    throw new ModuleStateException("Player profile file is corrupt: " + path, ex);
                }

                if (!player.Values.validate())
                {
                    // Values are cleared before throwing, so a later call tries the file again
                    // instead of using bad data.
                    player.Values = null;
                    throw new ModuleStateException("Player profile file is corrupt: " + path);
                }
            }

            return player.Values;
        }

        private static string getFilePath(string fileName)
        {
            return Path.Combine(Globals.PersistentDataPath(), fileName);
        }
    }
}
