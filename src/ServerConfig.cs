/*
 * Loads the game's remote settings at Start and then downloads cross-promotion banners.
 * UpdateConfigFromServer fetches JSON and falls back to the PlayerPrefs copy under "ServerConfig".
 * When it completes it leaves a non-null Config, sets ConfigUpdated and raises OnConfigUpdated.
 * Start subscribes that event to UpdateCrossPromoBanners, which fills CrossPromoBanners and raises
 * its own event. Until the download finishes, Config holds the defaults declared in these classes.
 */
using System;
using JsonFx.Json;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServerConfig : Singleton<ServerConfig>
{
    private ServerConfigDO _config = new ServerConfigDO();

    public class IDValueItemDO
    {
        public string id;
        public int value;
    }

    public class GameSettingsDO
    {
        /// <summary>
        /// These initialisers are the values used when no config could be loaded.
        /// </summary>
        public int[] FSAdDelay = new[] { 60 };
        public int FSBlockCount = 5;
        public float SecondChanceTime = 5;
        public float SecondChanceAddedTime = 5;
        public float GodModeAfterCollideTime = 2;
        public int RateGamePlaysCount = 5;
        public int RateGameShowMaxCount = 4;
        public float SecondSpinTime = 10;
        public int SubscriptionDailyCoins = 200;
        public int DailyRewardsActivateGames = 3;
        public bool ContinueGameUnlimited = true;
    }

    public class CrossPromoSettingsDO
    {
        /// <summary>
        /// This is the default banner list, used until a config is loaded.
        /// </summary>
        public List<CrossPromoBlockDO> Blocks = new List<CrossPromoBlockDO>()
        {
            new CrossPromoBlockDO()
            {
                BlockId = "CatRatGo1",
                Link = "https://play.google.com/store/apps/details?id=com.example.catratgo",
                Image = "https://games.example/services/projects/circle/data/v120/config/gp/cat1.png",
                GameId = "CatRatGo",
                Chance = 1
            },
            new CrossPromoBlockDO()
            {
                BlockId = "MiningGunz1",
                Link = "https://play.google.com/store/apps/details?id=com.privito.miningGunz",
                Image = "https://games.example/services/projects/circle/data/v120/config/gp/mg1.png",
                GameId = "MiningGunz",
                Chance = 1
            }
        };

        public int RewardCoins = 200;
    }

    public class CrossPromoBlockDO
    {
        public string BlockId;
        public string Link;
        public string Image;
        public float Chance;
        public string GameId;
    }

    public class ServerConfigDO
    {
        public GameSettingsDO Game = new GameSettingsDO();
        public CrossPromoSettingsDO CrossPromo = new CrossPromoSettingsDO();
    }

    public ServerConfigDO Config {
        get { return _config; }
        private set { _config = value; }
    }

    public bool ConfigUpdated { get; private set; }
    public bool CrossPromoBannersUpdated { get; private set; }
    public Dictionary<string, Sprite> CrossPromoBanners = new Dictionary<string, Sprite>();

    public event Action OnConfigUpdated;
    public event Action OnCrossPromoBannersUpdated;

    private void Start ()
    {
	    ConfigUpdated = false;
	    CrossPromoBannersUpdated = false;
	        
	    // Subscribing before the coroutine starts makes the banner download follow the first
	    // config update.
	    OnConfigUpdated += () => { StartCoroutine(UpdateCrossPromoBanners()); };

        StartCoroutine (UpdateConfigFromServer());
    }

    private IEnumerator UpdateConfigFromServer()
    {
        // The server-time ticks make each request URL differ between runs.
        var www = new WWW(BuildConfigurator.Instance.Common.ServerConfigUrl + "?p=" + Singleton<Bravinor.ConsoleUtils>.Instance.ServerTime.Ticks, null, GetHeaders());
        yield return www;

        string configString = string.Empty;
        // On a download error the cached text, if any, is parsed instead; otherwise configString
        // stays empty.
        if (string.IsNullOrEmpty(www.error))
        {
            configString = www.text;
        }
        else if (PlayerPrefs.HasKey("ServerConfig"))
        {
            configString = PlayerPrefs.GetString("ServerConfig");
        }

        try
        {
            // On a parse failure, or text that gives no config, the catch leaves the cache unchanged
            // and applies it in place of a download; only text that parsed to a config is cached.
            Config = JsonReader.Deserialize<ServerConfigDO>(configString) ?? throw new FormatException();
            PlayerPrefs.SetString ("ServerConfig", configString);
        }
        catch (Exception)
        {
            if (string.IsNullOrEmpty(www.error) && PlayerPrefs.HasKey("ServerConfig"))
                Config = JsonReader.Deserialize<ServerConfigDO>(PlayerPrefs.GetString("ServerConfig"));
        }


        // Guards against the catch branch having set null by putting the defaults in its place.
        if (Config == null)
        {
            Config = new ServerConfigDO();
        }

        // The flag is set before the event is raised, so handlers and any later check of the flag
        // see the update as done.
        ConfigUpdated = true;
        if (OnConfigUpdated != null)
        {
            OnConfigUpdated();
        }
    }

    private IEnumerator UpdateCrossPromoBanners()
    {
        if (CrossPromoBanners == null)
        {
            CrossPromoBanners = new Dictionary<string, Sprite>();
        }

        foreach (var block in Config.CrossPromo.Blocks)
        {
            // Only blocks without a stored sprite are fetched, one at a time. A failed download
            // leaves the entry unchanged, so another call fetches it again, and a null entry is
            // fetched again too.
            if (!CrossPromoBanners.ContainsKey(block.BlockId) || CrossPromoBanners[block.BlockId] == null)
            {
                var www = new WWW(block.Image + "?p=" + DateTime.Now.Ticks, null, GetHeaders());
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    // Each read of www.texture makes a new texture, so it is read once.
                    var texture = www.texture;
                    // A texture with either side equal to 8 is stored as null rather than as a
                    // sprite.
                    if (texture.width != 8 && texture.height != 8)
                    {
                        // The sprite covers the whole texture, with its pivot at the centre.
                        CrossPromoBanners[block.BlockId] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
                    else
                    {
                        CrossPromoBanners[block.BlockId] = null;
                    }
                }
            }
        }

        // This is set after every block was tried, whether or not its banner loaded.
        CrossPromoBannersUpdated = true;
        if (OnCrossPromoBannersUpdated != null)
        {
            OnCrossPromoBannersUpdated();
        }
    }

    private void DebugDefaultConfig()
    {
        // Prints the default config as JSON, which shows the shape that Deserialize maps onto
        // ServerConfigDO.
        Debug.Log(JsonWriter.Serialize(new ServerConfigDO()));
    }

    private Dictionary<string, string> GetHeaders()
    {
        // Each call builds a fresh dictionary, sent as request headers with every download here.
        return new Dictionary<string, string>() {
            { "Accept", "*/*" },
            {"Accept-Encoding", "gzip, deflate"},
            {"User-Agent", "runscope/0.1"}
        };
    }
}
