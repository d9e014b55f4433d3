/*
 * Static helpers for clamped integer math, whole-second timestamps, Base64-wrapped JSON saves in
 * PreviewLabs.PlayerPrefs, and creating or clearing Unity objects. SaveJson serializes a value to
 * JSON, Base64-encodes it and flushes. LoadJson undoes only the Base64 step, so it returns raw
 * JSON text, or null when the key is absent or empty. ExistSave relies on that null.
 */
using UnityEngine;
using System;
using System.Text;
using PreviewLabs;


public class Useful
{
    private const string EncryptionKey = "CHANGE_ME_ENCRYPTION_KEY";

    public static int SafetyGainInt(int a, int b)
    {
        a += b;
        // The check runs after the sum wraps: a negative result with negative b gives 0, with
        // positive b gives int.MaxValue; int.MaxValue + 1 wraps negative and returns int.MaxValue.
        if (a < 0 && b < 0)
        {
            a = 0;
        }
        else if (a < 0 && b > 0)
        {
            a = int.MaxValue;
        }
        return a;
    }


    public static int IntPow(float a,float b)
    {
        // Both arguments are truncated before the power, so IntPow(2.9f, 3.5f) computes 2^3 = 8.
        return (int)Mathf.Pow ((int)a, (int)b);
    }

    public static int IntRange(int min, int value, int max)
    {
        // When min exceeds max, the result is min.
        return Mathf.Max(min, Mathf.Min(value, max));
    }

    public static string PlusMinus(int value)
    {
        return value > 0 ? "+" + value : value.ToString();
    }

    public static long Tick()
    {
        // Integer division drops the sub-second part and uses local time.
        return DateTime.Now.Ticks/TimeSpan.TicksPerSecond;
    }

    public static long Tick(DateTime time)
    {
        return time.Ticks/TimeSpan.TicksPerSecond;
    }

    public static string GenerateKey()
    {
        return Guid.NewGuid().ToString();
    }

    public static string Encode(string str)
    {
        Encoding enc = Encoding.GetEncoding("UTF-8");
        return Convert.ToBase64String(enc.GetBytes(str));
    }

    public static string Decode(string str)
    {
        Encoding enc = Encoding.GetEncoding("UTF-8");
        return enc.GetString(Convert.FromBase64String(str));
    }

    public static void SaveJson(string key, object value)
    {
        var json = LitJson.JsonMapper.ToJson(value);
        var encode = Encode(json);
        PreviewLabs.PlayerPrefs.SetString(key, encode);
        PreviewLabs.PlayerPrefs.Flush();
    }

    public static string LoadJson(string key)
    {
        var encode = PreviewLabs.PlayerPrefs.GetString(key,string.Empty);
        if (encode.Length == 0)
        {
            return null;
        }
        var json = Decode(encode);
        return json;
    }


    public static bool ExistSave(string key)
    {
        return (LoadJson(key) != null);
    }

    public static void DeleteSave(string key)
    {
        PreviewLabs.PlayerPrefs.DeleteKey(key);
        PreviewLabs.PlayerPrefs.Flush();
    }

    public static void ResetSave()
    {
       PreviewLabs.PlayerPrefs.DeleteAll();
       PreviewLabs.PlayerPrefs.Flush();
    }

    public static void RemoveAllChildren(GameObject target)
    {
        if (target.transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed during the
            // loop and index i reaches every child.
            for (int i = 0; i< target.transform.childCount; i++)
            {
                var c = target.transform.GetChild(i).gameObject;
                GameObject.Destroy(c);
            }
        }
    }

    public static void RemoveAllChildrenForEditor(GameObject target)
    {
        if (target.transform.childCount > 0)
        {
            // DestroyImmediate detaches the child at once, so index 0 is always the next remaining
            // child.
            while (target.transform.childCount > 0)
            {
                var c = target.transform.GetChild(0).gameObject;
                GameObject.DestroyImmediate(c);
            }
        }
    }


    public static GameObject AddNewUI(GameObject prefab, Transform parent = null)
    {
        GameObject go = GameObject.Instantiate(prefab);
        go.transform.parent = parent;
        // Setting parent keeps the world transform and may change local scale, so the scale is
        // reset to one afterwards.
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static GameObject AddNewUI(Transform parent = null)
    {
        GameObject go = new GameObject();
        go.transform.parent = parent;
        go.transform.localScale = Vector3.one;
        return go;
    }
}
