/*
 * Stores and reads strings in PlayerPrefs under a key, going through Utils' encrypted PlayerPrefs
 * helpers by default and storing plain strings when the flag is false.
 */
using System.Text;
using UnityEngine;

namespace DraveRix
{
    public class InfoCache
    {
        public static void SaveInfo(string key, string info, bool encrypt = true)
        {
            if(encrypt)
            {
                Utils.SetEncrypedPlayerPrefString(key, info);
            }
            else
            {
                PlayerPrefs.SetString(key, info);
            }
        }

        public static string ReadInfo(string key, bool decrypt = true)
        {
            if (decrypt)
            {
                return Utils.GetEncrypedPlayerPrefString(key);
            }
            return PlayerPrefs.GetString(key);
        }

        public static void DeleteInfo(string key)
        {
            // Deletes the key through PlayerPrefs directly, with no encryption flag.
            PlayerPrefs.DeleteKey(key);
        }
    }
}
