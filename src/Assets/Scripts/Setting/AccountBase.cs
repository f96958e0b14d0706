/*
 * Holds ad unit ids and a table of accounts in a ScriptableObject asset, and picks the entry whose
 * code matches accountName. Each built-in entry pairs a code with five strings in the same order,
 * so callers read value by position.
 */
using System;
using UnityEngine;
using System.Linq;

public class AccountBase : ScriptableObject {
	[Serializable]
	public class Accounts {
		public string code;
		public string[] value;
        public Accounts(string code, string[] value)
        {
            this.code = code;
            this.value = value;
        }
    }

    public string unityId;
    public string bannerId;
    public string interId;

    /// <summary>
    /// Must equal the code of one entry in accounts, or GetAccounts falls back to the first entry.
    /// </summary>
    public string accountName = "JalsaZo";
    public string urlAppMarket = "ссылка на аппу";

    /// <summary>
    /// Once the asset exists, values saved in it from the Inspector replace these defaults.
    /// </summary>
    public Accounts[] accounts = new[] {
		new Accounts(
			"JalsaZo",
			new [] {
				"com.jalsazo.*",
				"JalsaZo",
				"#jalsazo",
				"white",
				"https://docs.example/privacy/1"
			}
		),
		new Accounts(
			"NorriRel Apps",
			new [] {
				"com.norrirel.*",
				"NorriRel+Apps",
				"#norrirelapps",
				"white",
				"https://docs.example/privacy/2"
			}
		),
        new Accounts(
            "Zaldadex Apps",
            new[]
            {
                "com.zaldadex.*",
                "Zaldadex+Apps",
                "#yamiapps",
                "white",
                "https://docs.example/privacy/3"
            }
        ),
        new Accounts(
            "SelteMex",
            new[]
            {
                "com.seltemex.*",
                "SelteMex",
                "#seltemex",
                "black",
                "https://docs.example/privacy/4"
            }
        ),
        new Accounts(
            "BelroDor",
            new[]
            {
                "com.belrodor.*",
                "BelroDor",
                "#belrodor",
                "black",
                "https://docs.example/privacy/5"
            }
        ),
        new Accounts(
            "MeltaniaGames",
            new[]
            {
                "com.meltania.*",
                "MeltaniaGames",
                "#meltaniagames",
                "black",
                "https://docs.example/privacy/6"
            }
        )
    };

	/// <summary>
	/// Any checks for a match and FirstOrDefault then returns it, so with duplicate codes the
	/// earliest wins. With no match it logs an error and returns accounts[0], which throws if the
	/// array is empty.
	/// </summary>
	public Accounts GetAccounts () {
		if (accounts.Any (x => x.code == accountName))
			return accounts.FirstOrDefault (x => x.code == accountName);
		else {
			Debug.LogError ("Не заданн аккаунт");
			return accounts [0];
		}
	}
}
