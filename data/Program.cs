// Writes the game's data file: the records below, serialised with protobuf-net's runtime model
// of the data format (SVProtoSerializer2.CreateRuntimeModel).
using System;
using System.IO;

public static class Program
{
    public static int Main()
    {
        var db = new ProtoDatabase();
        // Settings that the game reads at its start.
        Setting(db, "EntityLoadBalance", "10");
        Setting(db, "HardCostCurrency", "gem");
        Setting(db, "SoftCostCurrency", "coin");
        // Gifts, boosts and speed spells open up at these levels.
        Setting(db, "GiftingLevelGate", "2");
        Setting(db, "BoostLevelGate", "2");
        Setting(db, "SpeedSpellCurrency", "SpeedSpell_01");
        Setting(db, "SpeedSpellLapsedTime", "172800");
        // Levels, by the experience (xp) they take.
        for (int level = 1; level <= 5; level++)
            db.datas["level_" + level] = new ProtoLevel { level = level, xpRequired = (level - 1) * 100 };

        // Items.
        foreach (string item in new[] { "coin", "gem", "crown", "potion", "banner", "wood", "stone", "red_dragon", "blue_dragon" })
            db.datas[item] = new ProtoInventoryItem { hardCashPrice = 1, sellPrice = 1, icon = "icon_" + item };
        db.datas["chest"] = new ProtoInventoryItem { hardCashPrice = 5, lootTableId = "lt_chest" };

        // Loot tables: fixed drops always come; random drops come at their rate (0 shows in the
        // UI only), or, with a deckSize, exactly once in each deckSize rolls, at a random one.
        db.datas["lt_chest"] = new ProtoLootTable
        {
            fixedDrops = new[] { Fixed("coin", 10) },
            randomDrops = new[]
            {
                new ProtoRandomLootInfo { item = "gem", amount = 1, DropRate = 0.1f },
                new ProtoRandomLootInfo { item = "gem", amount = 1, DropRate = 0.15f },
                new ProtoRandomLootInfo { item = "potion", amount = 1, deckSize = 4 },
                new ProtoRandomLootInfo { item = "banner", amount = 1, DropRate = 0f },
            },
        };
        db.datas["lt_wood"] = new ProtoLootTable { fixedDrops = new[] { Fixed("wood", 5) } };
        db.datas["lt_stone"] = new ProtoLootTable { fixedDrops = new[] { Fixed("stone", 3) } };
        db.datas["lt_egg_red"] = new ProtoLootTable { fixedDrops = new[] { Fixed("red_dragon", 1) } };
        db.datas["lt_egg_blue"] = new ProtoLootTable { fixedDrops = new[] { Fixed("blue_dragon", 1) } };
        // Watch to earn: the first ad at the magic house gives crowns, the later ones may give a gem.
        db.datas["WatchToEarn_Magnus_First"] = new ProtoLootTable { fixedDrops = new[] { Fixed("crown", 5) } };
        db.datas["WatchToEarn_Magnus_Subsequent"] = new ProtoLootTable
        {
            fixedDrops = new[] { Fixed("crown", 1) },
            randomDrops = new[] { new ProtoRandomLootInfo { item = "gem", amount = 1, DropRate = 0.2f } },
        };
        // Techniques, one of each kind, over those tables.
        Technique(db, "ltt_standard", LootTechniqueType.Standard, new ProtoLootStandardTechniqueData { lootTables = new[] { "lt_wood", "lt_stone" } });
        Technique(db, "ltt_drop_one", LootTechniqueType.DropN, new ProtoLootDropNTechniqueData { lootTables = new[] { "lt_wood", "lt_stone" }, dropCount = 1 });
        Technique(db, "ltt_egg_hatch", LootTechniqueType.CollectionHatch, new ProtoLootCollectionHatchTechniqueData { lootTables = new[] { "lt_egg_red", "lt_egg_blue" } });
        Technique(db, "ltt_random_table", LootTechniqueType.RandomTable, new ProtoLootRandomTableTechniqueData { lootTables = new[] { "lt_wood", "lt_stone" } });

        // A timed event of two modules, one after the other: a quest module, then a collection
        // module of two items, each with its reward, and the event's reward once both are complete. Its
        // assets ship with the game (the bundle "events"); it sells its items once over.
        db.datas["events"] = new ProtoDLCBundleData { bundleName = "events", location = DLCBundleLocation.Bundled, version = 1 };
        db.datas["winter_fest_lantern"] = new ProtoInventoryItem { sellPrice = 2, icon = "icon_winter_fest_lantern" };
        db.datas["QST_WINTER_FEST_1"] = new ProtoQuest
        {
            tasks = new[] { new ProtoQuestTask { taskId = "lanterns", condition = new ProtoExpression { expression = "getFlag('winter_fest_lanterns_lit') >= 3" } } },
        };
        db.datas["lt_winter_fest_m1"] = new ProtoLootTable { fixedDrops = new[] { Fixed("gem", 5), Fixed("winter_fest_lantern", 2) } };
        db.datas["lt_winter_fest_m2"] = new ProtoLootTable { fixedDrops = new[] { Fixed("crown", 6) } };
        db.datas["lt_winter_fest"] = new ProtoLootTable { fixedDrops = new[] { Fixed("gem", 10) } };
        db.datas["winter_fest"] = new ProtoGameEvent
        {
            startTimestamp = 2000000000,
            DLCBundleAndVersion = "events,1",
            introDialog = "UIPrefabFolder/EventIntro",
            endingDialog = "UIPrefabFolder/WinterFestEnding",
            endedSellItems = true,
            showHud = true,
            hudPrefab = "UI/EventHud",
            modules = new ProtoGameEventModule[]
            {
                new ProtoGameEventQuestModule
                {
                    moduleId = "winter_fest_m1", lengthInSeconds = 3 * 86400, quests = "QST_WINTER_FEST_1",
                    introDialog = "UIPrefabFolder/EventModuleIntro", endingDialog = "UIPrefabFolder/EventModuleEnding",
                    rewards = new[] { new ProtoGameEventReward { lootTableId = "lt_winter_fest_m1" } },
                },
                new ProtoGameEventCollectionModule
                {
                    moduleId = "winter_fest_m2", lengthInSeconds = 3 * 86400, collectionItems = "winter_fest_snowglobe;winter_fest_bell",
                    rewards = new[] { new ProtoGameEventReward { lootTableId = "lt_winter_fest_m2" } },
                },
            },
            rewards = new[] { new ProtoGameEventReward { rewardItem = "gem", lootTableId = "lt_winter_fest" } },
        };
        // An event whose requirement does not hold never starts.
        db.datas["locked_fest"] = new ProtoGameEvent
        {
            startTimestamp = 2000000000,
            DLCBundleAndVersion = "events,1",
            requirementsExpression = new ProtoExpression { expression = "isFlagSet('locked_fest_unlocked')" },
            modules = new ProtoGameEventModule[] { new ProtoGameEventQuestModule { moduleId = "locked_fest_m1", lengthInSeconds = 86400, quests = "QST_WINTER_FEST_1" } },
        };

        // Gifts between friends: how many of an item the inbox holds, for how long, how often one
        // may send it to the same friend (hours), and whether accepting it sends one back.
        db.datas["SpeedSpell_01"] = new ProtoInventoryItem { icon = "icon_speedspell", levelUnlock = 2 };
        db.datas["Boost_POI_Speedup"] = new ProtoInventoryItem { icon = "icon_speedup", levelUnlock = 2 };
        db.datas["gift_potion"] = new ProtoGift { giftMaxStorage = 3, giftExpirationHours = 72, giftSendCooldown = 24, isThankable = true, giftInboxDesc = "GiftInbox_Inbox_Desc_Potion" };
        db.datas["gift_SpeedSpell_01"] = new ProtoGift { giftMaxStorage = 5, giftSendCooldown = 24, isThankable = true };
        db.datas["gift_Boost_POI_Speedup"] = new ProtoGift { giftMaxStorage = 5, giftSendCooldown = 24 };
        db.datas["gift_crown"] = new ProtoGift { giftMaxStorage = 50, giftLifetimeLimit = 100 };
        // A boost: its item, granted once the player may have it.
        db.datas["boost_Boost_POI_Speedup"] = new ProtoBoost { initialGrant = 3 };

        // A leaderboard for December 2026: wood gathered scores a point each; the top tenth of
        // its tier gets the top reward, the rest the other.
        Setting(db, "LeaderboardLevelGate", "2");
        db.datas["lt_leaderboard_top"] = new ProtoLootTable { fixedDrops = new[] { Fixed("gem", 20) } };
        db.datas["lt_leaderboard_rest"] = new ProtoLootTable { fixedDrops = new[] { Fixed("gem", 2) } };
        db.datas["lb_wood_2026_12"] = new ProtoLeaderboard
        {
            leaderboardStartTimeStamp = 1796083200, leaderboardDuration = 31 * 86400, leaderboardMOTDText = "Leaderboard_Wood_MOTD",
            leaderboardTasks = new[] { new ProtoLeaderboardTask { leaderboardTaskType = "Collect", leaderboardSParam = "wood", leaderboardIParam = 1 } },
            leaderboardRewards = new[]
            {
                new ProtoLeaderboardReward
                {
                    leaderboardTier = "1",
                    leaderboardTierRewards = new[]
                    {
                        new ProtoLeaderboardTierReward { leaderboardRewardLoot = "lt_leaderboard_top", leaderboardRankPercentile = 0.1f },
                        new ProtoLeaderboardTierReward { leaderboardRewardLoot = "lt_leaderboard_rest", leaderboardRankPercentile = 0.9f },
                    },
                },
            },
        };

        // A collection event of two weeks: each week's recipe of ingredients hatches a dragon of
        // the collection the player lacks (and the week's bonus); with both, the winter knight.
        foreach (string item in new[] { "snowflake", "pinecone" })
            db.datas[item] = new ProtoInventoryItem { hardCashPrice = item == "snowflake" ? 2 : 3, icon = "icon_" + item };
        for (int week = 1; week <= 2; week++)
            db.datas["winter_collection_recipe_w" + week] = new ProtoInventoryItem
            {
                purchaseCosts = new[] { new System.Collections.Generic.KeyValuePair<string, int>("snowflake", 2 * week), new System.Collections.Generic.KeyValuePair<string, int>("pinecone", week) },
            };
        db.datas["royal_winter_knight"] = new ProtoRoyal { hero = "winter_knight", icon = "icon_winter_knight" };
        db.datas["winter_collection"] = new ProtoCollectionEventData
        {
            startTimestamp = 2100000000, numberOfWeeks = 2, weekLengthSeconds = 7 * 86400,
            weeklyRecipes = new[] { "winter_collection_recipe_w1", "winter_collection_recipe_w2" },
            weeklyBonusItems = new[] { "crown", "crown" }, weeklyBonusAmount = 5,
            collectionItems = new[] { "red_dragon", "blue_dragon" }, hatchLootTable = "ltt_egg_hatch",
            rewardName = "royal_winter_knight", dialogPrefab = "CollectionEventDialog", hero = "winter_knight",
        };
        db.datas["motd_winter_collection"] = new ProtoMotd { prefabName = "UIPrefabFolder/WinterCollectionMOTD", startTimestamp = 2100000000, endTimestamp = 2100000000 + 14 * 86400 };

        // The spring event: five weeks, a recipe a week; the first hatch gives a mill, the next
        // ones roll the player's bucket table (the bucket moves with the hatches per week).
        Setting(db, "BucketHatchCounts", "3,6,10");
        Setting(db, "BucketBaseline", "0");
        Setting(db, "RebucketTimespan", "604800");
        Setting(db, "RebucketTotalTime", "3024000");
        var springWeeks = new ProtoGameEventModule[5];
        for (int week = 1; week <= 5; week++)
        {
            springWeeks[week - 1] = new ProtoGameEventModule { moduleId = "Spring2014_w" + week, lengthInSeconds = 604800 };
            db.datas["SPRING2014_Recipe_Week" + week] = new ProtoInventoryItem
            {
                purchaseCosts = new[] { new System.Collections.Generic.KeyValuePair<string, int>("wood", week) },
            };
        }
        db.datas["Spring2014"] = new ProtoGameEvent
        {
            startTimestamp = 2200000000, DLCBundleAndVersion = "events,1", showHud = true, hudPrefab = "UI/Spring2014Hud", modules = springWeeks,
        };
        for (int mill = 1; mill <= 2; mill++)
            db.datas["spring_mill_" + mill] = new ProtoMill
            {
                icon = "icon_spring_mill_" + mill, groupName = "spring_mills", groupLimit = 2, harvestItem = "wood", harvestAmount = 3,
                visibleExpression = new ProtoExpression { expression = "getFlag('spring_mills') >= " + mill },
            };
        db.datas["HouseBabyPurpleDragon_01"] = new ProtoRoyal
        {
            hero = "HouseBabyPurpleDragon", icon = "icon_purple_dragon",
            visibleExpression = new ProtoExpression { expression = "getFlag('spring_mills') >= 2" },
            buyableExpression = new ProtoExpression { expression = "getFlag('spring_mills') >= 2" },
        };
        db.datas["Spring2014_First_Hatch_loot"] = new ProtoLootTable { fixedDrops = new[] { Fixed("spring_mill_1", 1) } };
        for (int bucket = 0; bucket <= 1; bucket++)
            db.datas["Spring2014_Bucket_0" + bucket + "_Table"] = new ProtoLootTable
            {
                randomDrops = new[]
                {
                    new ProtoRandomLootInfo { item = "wood", amount = 5 * (bucket + 1), DropRate = 0.5f },
                    new ProtoRandomLootInfo { item = "stone", amount = 3 * (bucket + 1), DropRate = 0.5f },
                },
            };

        // The Hall of Heroes: two story windows; Rafael's is open, its two fragments found as
        // shards, and gives its reward once complete; Yvette's stays locked until unlocked.
        Setting(db, "HallOfHeroesEligibilityLevel", "2");
        foreach (string shard in new[] { "shard_rafael_1", "shard_rafael_2", "shard_yvette_1" })
            db.datas[shard] = new ProtoInventoryItem { icon = "icon_" + shard, groupName = shard.Substring(0, shard.Length - 2).ToUpper() + "_WINDOW" };
        db.datas["lt_story_rafael"] = new ProtoLootTable { fixedDrops = new[] { Fixed("gem", 10), Fixed("crown", 2) } };
        db.datas["story_rafael"] = new ProtoStoryBook
        {
            sortKey = 1, basePrefab = "HallOfHeroes/StoryBase", shape = "Rectangle", lootTableId = "lt_story_rafael",
            fragments = new[]
            {
                new ProtoStoryBookFragment { name = "f1", bookId = "story_rafael", prefab = "HallOfHeroes/Fragment1", requiredItem = "shard_rafael_1" },
                new ProtoStoryBookFragment { name = "f2", bookId = "story_rafael", prefab = "HallOfHeroes/Fragment2", requiredItem = "shard_rafael_2" },
            },
        };
        db.datas["story_yvette"] = new ProtoStoryBook
        {
            sortKey = 2, basePrefab = "HallOfHeroes/StoryBase", shape = "Rectangle", lootTableId = "lt_story_rafael",
            unlockedExpression = new ProtoExpression { expression = "isFlagSet('yvette_unlocked')" },
            fragments = new[] { new ProtoStoryBookFragment { name = "f1", bookId = "story_yvette", prefab = "HallOfHeroes/Fragment3", requiredItem = "shard_yvette_1" } },
        };

        // The land: squares of 4 by 4 tiles of 4; one square beside the first, where the complex
        // merchant stands.
        Setting(db, "tileSize", "4");
        Setting(db, "tilesPerExpansion", "4");
        db.datas["le_1_0"] = new ProtoLandExpansion { x = 1, y = 0 };
        // The complex merchant: single orders (the runtime settings' ComplexMerchantZRTOrders
        // first) and match-ups of items by difficulty; its bonus meter's tiers and their rewards.
        db.datas["complex_merchant"] = new ProtoComplexMerchant
        {
            zrtItems = new[]
            {
                new ProtoComplexMerchantZRTItem { item = "potion", count = 1 }, new ProtoComplexMerchantZRTItem { item = "banner", count = 2 },
                new ProtoComplexMerchantZRTItem { item = "chest", count = 1 },
            },
            matchupItems = new[]
            {
                new ProtoComplexMerchantMatchupItem { item = "wood", count = 10, difficulty = ComplexMerchantItemDifficulty.Easy },
                new ProtoComplexMerchantMatchupItem { item = "stone", count = 6, difficulty = ComplexMerchantItemDifficulty.Easy },
                new ProtoComplexMerchantMatchupItem { item = "banner", count = 3, difficulty = ComplexMerchantItemDifficulty.Medium },
            },
            matchupLevels = new[] { new ProtoComplexMerchantMatchupLevel { level = 1, easyWeight = 1, mediumWeight = 1, plusAmount = 0.5f } },
        };
        db.datas["lt_merchant_bonus_1"] = new ProtoLootTable
        {
            fixedDrops = new[] { Fixed("gem", 1) },
            randomDrops = new[] { new ProtoRandomLootInfo { item = "crown", amount = 2, DropRate = 0.5f } },
        };
        db.datas["lt_merchant_bonus_2"] = new ProtoLootTable { fixedDrops = new[] { Fixed("gem", 3) } };
        db.datas["merchant_bonus"] = new ProtoMerchantBonus
        {
            bonusExpirationTime = 86400,
            tiers = new[]
            {
                new ProtoMerchantBonusTier { tier = 0, lootTableId = "lt_merchant_bonus_1", meterLength = 2 },
                new ProtoMerchantBonusTier { tier = 1, lootTableId = "lt_merchant_bonus_2", meterLength = 3 },
            },
        };

        // A mercenary: a hero hired for an hour, paid in premium currency.
        db.datas["merc_tri_jack"] = new ProtoConsumableItem
        {
            itemName = "tri_jack", durationSeconds = 3600, maxUses = -1, gameboardAnchorName = "MercenaryAnchor",
            purchaseCosts = new[] { new System.Collections.Generic.KeyValuePair<string, int>("gem", 10) },
        };

        // On the board: a crown tree that grows an hour and gives 2 crowns, 3 times; a totem that
        // buffs the mills within 10 of it (a spring mill makes 3 wood a tap, 2 more while buffed),
        // an hour apart, ending each buff with a treasure chest; an old barn that takes a second
        // to wreck.
        Setting(db, "CrownTreeCollections", "3");
        db.datas["crown_tree"] = new ProtoHarvestable { waitTime = 3600, harvestItem = "crown", harvestAmount = 2 };
        db.datas["totem_aoe_totem"] = new ProtoAOETotem
        {
            totemRadius = 10, totemCoolDownMinutes = 60, totemMinutesPerCrown = 10, totemType = "MillQuantityEnhancer",
            totemIParam = 2, totemLootTableId = "lt_totem_chest", totemIsSellable = true,
        };
        db.datas["lt_totem_chest"] = new ProtoLootTable { fixedDrops = new[] { Fixed("coin", 25) } };
        db.datas["old_barn"] = new ProtoBuilding { constructionTimeSeconds = 1 };

        // Screens that pop up by themselves once the game has loaded, the higher priority first:
        // the hall's introduction once, from level 3; the gift inbox at most once a day,
        // five times, while friends' gifts wait.
        db.datas["autopop_hoh_intro"] = new ProtoAutopop { priority = 2, minLevel = 3, maxViews = 1, prefabName = "HallOfHeroesIntroDialog" };
        db.datas["autopop_gift_inbox"] = new ProtoAutopop
        {
            priority = 1, minLevel = 2, cooldownSeconds = 86400, maxViews = 5, prefabName = "GiftInboxDialog", showParams = new[] { "Inbox" },
            customRequirements = new ProtoExpression { expression = "hasReceivedAnyGifts()" }, isOnlineOnly = true,
        };

        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Game.slnx")))
            root = Path.GetDirectoryName(root);
        string path = Path.Combine(root, "src", "Resources", "ProtoDB", "ProtoDB.bytes");
        using (FileStream file = File.Create(path))
            SVProtoSerializer2.CreateRuntimeModel().Serialize(file, db);
        Console.WriteLine("Wrote " + db.datas.Count + " records to " + path);
        return 0;
    }

    private static void Setting(ProtoDatabase db, string name, string value)
    {
        db.datas[name] = new ProtoSetting { value = value };
    }

    private static ProtoFixedLootInfo Fixed(string item, int amount)
    {
        return new ProtoFixedLootInfo { item = item, amount = amount };
    }

    private static void Technique(ProtoDatabase db, string name, LootTechniqueType type, ProtoLootTechniqueData data)
    {
        db.datas[name] = new ProtoLootTableTechnique { techniqueType = type, techniqueData = data };
    }
}
