/*
 * Developer panel that reads all entries of a local database table, writes one key and value into
 * it, and lists content providers, showing each result in one text field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using NorviMex.Sauron.Database;

public class ImmersiveDevMode : DefaultPanel
{
    public Text output;
    public InputField inTable;
    public InputField inKey;
    public InputField inValue;

    private void Start()
    {
        output.text = "";
    }

    public void OnGet()
    {
        LocalDatabase.GetAllDataInTable(inTable.text, (s) =>
        {
            string output = "";
            foreach (string str in s)
            {
                output += str + "\n";
            }
            this.output.text = output;
        });
    }

    public void OnSet()
    {
        string key = inKey.text;
        string value = inValue.text;

        // A blank key or the key test gets a random number from 0 to 9998 appended, and a blank
        // value becomes test_value_ followed by such a number, so repeated tests write new
        // entries.
        if (string.IsNullOrEmpty(key) || key == "test") { key += UnityEngine.Random.Range(0, 9999); }
        if (string.IsNullOrEmpty(value)) { value += "test_value_" + UnityEngine.Random.Range(0, 9999); }

        LocalDatabase.SetDataInTable(inTable.text, key, value,
            () =>
            {
                // The callback only reports completion; the table is not read again afterwards.
                this.output.text = "done";
            }
        );
    }

    public void OnLogProviders()
    {
        var providers = new ContentProviderAccess()?.GetAvailableProviders();
        string output = "";
        foreach(string str in providers)
        {
            output += str + "\n";
        }
        this.output.text = output;

    }
}
