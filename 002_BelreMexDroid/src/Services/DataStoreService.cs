/*
 * Stores app settings as key-value pairs in the private SharedPreferences file named "pref", which
 * is opened again on every call. Readers return the given default when a key is absent. Writers
 * commit synchronously before returning.
 */
using Android.Content;
using BelreMex.Services;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.DataStoreService))]

namespace BelreMex.Droid.Services;

public class DataStoreService : IDataStore
{
    public string GetString(string key, string defValue)
    {
        var value = Application.Context.GetSharedPreferences("pref", FileCreationMode.Private).GetString(key, defValue);
        // Null and empty are both folded to "": a missing key with defValue "x" returns "x", but
        // with defValue null it returns "".
        if (!string.IsNullOrEmpty(value))
        {
            return value;
        }

        return "";
    }

    /// <summary>
    /// Values are kept as 32-bit floats, so a stored double loses precision: after SetDouble of
    /// 0.1, this reads back about 0.10000000149.
    /// </summary>
    public double GetDouble(string key, float defValue)
    {
        return Application.Context.GetSharedPreferences("pref", FileCreationMode.Private).GetFloat(key, defValue);
    }

    public int GetInt(string key, int defValue)
    {
        return Application.Context.GetSharedPreferences("pref", FileCreationMode.Private).GetInt(key, defValue);
    }

    public bool GetBool(string key, bool defValue)
    {
        return Application.Context.GetSharedPreferences("pref", FileCreationMode.Private).GetBoolean(key, defValue);
    }

    public bool SetString(string key, string value)
    {
        var editor = Application.Context.GetSharedPreferences("pref", FileCreationMode.Private)?.Edit();
        // Null is stored as "", which matches GetString never returning null.
        editor.PutString(key, string.IsNullOrEmpty(value) ? "" : value);
        // Commit writes before returning; the method reports true in every case.
        editor.Commit();
        return true;
    }

    public bool SetDouble(string key, double value)
    {
        var editor = Application.Context.GetSharedPreferences("pref", FileCreationMode.Private)?.Edit();
        editor.PutFloat(key, (float) value);
        editor.Commit();
        return true;
    }

    public bool SetInt(string key, int value)
    {
        var editor = Application.Context.GetSharedPreferences("pref", FileCreationMode.Private)?.Edit();
        editor.PutInt(key, value);
        editor.Commit();
        return true;
    }

    public bool SetBool(string key, bool value)
    {
        var editor = Application.Context.GetSharedPreferences("pref", FileCreationMode.Private)?.Edit();
        editor.PutBoolean(key, value);
        editor.Commit();
        return true;
    }
}
