/*
 * Reads the game's protobuf data file into a ProtoDatabase by hand, using protobuf-net's low-level
 * ProtoReader. Deserialize with key 0 calls ReadProtoDatabase, which reads each id/record entry
 * and copies the record's bytes out. FindSubtypeNumber scans those bytes for the field that names
 * the record's kind. ReadProtoData then hands the bytes either to the matching static Read method,
 * found by name through reflection, or to protobuf-net's runtime model. Every Read method loops
 * over field headers, switches on the field number and skips unknown fields. The subtype table,
 * the Read method table and the runtime model are static caches built on first use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ProtoBuf;
using ProtoBuf.Meta;
public partial class SVProtoSerializer2: ProtoBuf.Meta.TypeModel {

  /// <summary>
  /// Reads an autopop record. ReadProtoData calls it on the whole record message, where field 231
  /// wraps the record's own fields. The recursive call reads them from that nested message, and its
  /// object replaces result, so any fields that follow at the outer level are set on it. The loop
  /// ends when ReadFieldHeader returns 0, at the end of the message or of the current sub-item. Any
  /// field number not listed is skipped, so data with extra fields still loads.
  /// </summary>
  static ProtoAutopop ReadProtoAutopop(ProtoReader reader) {
    ProtoAutopop result = new ProtoAutopop();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 231:
          // StartSubItem limits reading to the length-prefixed nested message, and the returned
          // token must go to EndSubItem after the inner read, which restores the outer bounds.
          // Without the pair, the inner loop would not stop at the nested message's end.
          ProtoBuf.SubItemToken autopopToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoAutopop(reader);
          ProtoReader.EndSubItem(autopopToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.priority = reader.ReadInt32();
          break;
        case 3:
          result.experimentName = reader.ReadString();
          break;
        case 4:
          // Repeated field: the first value is read here. TryReadFieldHeader then consumes the
          // next header only if it has the same field number, so one run of consecutive entries
          // becomes one array. A later, separate run of field 4 starts a new list and replaces the
          // array: values 3 and 5, then field 5, then 7 leave variants as [7].
          System.Collections.Generic.List<Int32> variants = new  System.Collections.Generic.List<Int32>();
          int variantsFieldNumber = reader.FieldNumber;
          do {
            variants.Add(reader.ReadInt32());
          } while (reader.TryReadFieldHeader(variantsFieldNumber));
          // ToArray gives the record an array sized exactly to the run just read.
          result.variants = variants.ToArray();
          break;
        case 5:
          result.minLevel = reader.ReadInt32();
          break;
        case 6:
          result.maxLevel = reader.ReadInt32();
          break;
        case 7:
          result.cooldownSeconds = reader.ReadInt32();
          break;
        case 8:
          result.maxViews = reader.ReadInt32();
          break;
        case 9:
          ProtoBuf.SubItemToken customRequirementsToken = ProtoReader.StartSubItem(reader);
          // The expression arrives as a length-prefixed message of its own, so it is read between
          // StartSubItem and EndSubItem just like the record wrapper.
          result.customRequirements = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(customRequirementsToken, reader); break;
        case 10:
          result.prefabName = reader.ReadString();
          break;
        case 11:
          System.Collections.Generic.List<String> showParams = new  System.Collections.Generic.List<String>();
          int showParamsFieldNumber = reader.FieldNumber;
          do {
            showParams.Add(reader.ReadString());
          } while (reader.TryReadFieldHeader(showParamsFieldNumber));
          result.showParams = showParams.ToArray();
          break;
        case 12:
          result.customShow = reader.ReadBoolean();
          break;
        case 13:
          result.customShowClass = reader.ReadString();
          break;
        case 14:
          result.isOnlineOnly = reader.ReadBoolean();
          break;
        case 15:
          result.DLCBundleAndVersion = reader.ReadString();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a DLC bundle record, with field 232 as its wrapper, handled the same way as in
  /// ReadProtoAutopop. The location is an enum read through ReadDLCBundleLocation; the version is a
  /// plain Int32.
  /// </summary>
  static ProtoDLCBundleData ReadProtoDLCBundleData(ProtoReader reader) {
    ProtoDLCBundleData result = new ProtoDLCBundleData();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 232:
          ProtoBuf.SubItemToken bundleDataToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoDLCBundleData(reader);
          ProtoReader.EndSubItem(bundleDataToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.experimentName = reader.ReadString();
          break;
        case 3:
          result.experimentVariants = reader.ReadString();
          break;
        case 4:
          ProtoBuf.SubItemToken requirementsExpressionToken = ProtoReader.StartSubItem(reader);
          result.requirementsExpression = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(requirementsExpressionToken, reader); break;
        case 5:
          result.bundleName = reader.ReadString();
          break;
        case 6:
          result.location = ReadDLCBundleLocation(reader);
          break;
        case 7:
          result.isRequired = reader.ReadBoolean();
          break;
        case 8:
          result.version = reader.ReadInt32();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a dragon merchant calculation record, wrapped in field 230. The three build lengths are
  /// enum values cast from Int32, and the two modifiers are 32-bit floats read through ReadFloat.
  /// </summary>
  static ProtoDragonMerchantCalculation ReadProtoDragonMerchantCalculation(ProtoReader reader) {
    ProtoDragonMerchantCalculation result = new ProtoDragonMerchantCalculation();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 230:
          ProtoBuf.SubItemToken merchantCalculationToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoDragonMerchantCalculation(reader);
          ProtoReader.EndSubItem(merchantCalculationToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.ItemBuildLengthOne = ReadDragonMerchantOrderLength(reader);
          break;
        case 3:
          result.ItemBuildLengthTwo = ReadDragonMerchantOrderLength(reader);
          break;
        case 4:
          result.ItemBuildLengthThree = ReadDragonMerchantOrderLength(reader);
          break;
        case 5:
          result.HourWorkModifier = ReadFloat(reader);
          break;
        case 6:
          result.LossesToMoveDown = reader.ReadInt32();
          break;
        case 7:
          result.WinsToMoveUp = reader.ReadInt32();
          break;
        case 8:
          result.MaxVaultModifierPerCrate = ReadFloat(reader);
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a welcome-back reward record, wrapped in field 233. Fields absent from the data keep
  /// whatever new ProtoWelcomeBackRewards() gave them.
  /// </summary>
  static ProtoWelcomeBackRewards ReadProtoWelcomeBackRewards(ProtoReader reader) {
    ProtoWelcomeBackRewards result = new ProtoWelcomeBackRewards();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 233:
          ProtoBuf.SubItemToken protoWelcomeBackRewardsToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoWelcomeBackRewards(reader);
          ProtoReader.EndSubItem(protoWelcomeBackRewardsToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.LapsedDaysLowerBound = reader.ReadInt32();
          break;
        case 3:
          result.RewardAmount = reader.ReadInt32();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads an A2U reward record, wrapped in field 235. Its three fields are scalars, so the wrapper
  /// is the only sub-item opened.
  /// </summary>
  static ProtoA2URewards ReadProtoA2URewards(ProtoReader reader) {
    ProtoA2URewards result = new ProtoA2URewards();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 235:
          ProtoBuf.SubItemToken a2uRewardsToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoA2URewards(reader);
          ProtoReader.EndSubItem(a2uRewardsToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.RewardItemName = reader.ReadString();
          break;
        case 3:
          result.RewardAmount = reader.ReadInt32();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads sale data, wrapped in field 236. Each discount is an Int32 taken as stored; no range or
  /// sign is checked here.
  /// </summary>
  static ProtoSaleData ReadProtoSaleData(ProtoReader reader) {
    ProtoSaleData result = new ProtoSaleData();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 236:
          ProtoBuf.SubItemToken saleDataToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoSaleData(reader);
          ProtoReader.EndSubItem(saleDataToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.Variant = reader.ReadInt32();
          break;
        case 3:
          result.PayerDiscount = reader.ReadInt32();
          break;
        case 4:
          result.NonPayerDiscount = reader.ReadInt32();
          break;
        case 5:
          result.NonActivePayerDiscount = reader.ReadInt32();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads one story book fragment. Field 237 is its record wrapper. ReadProtoStoryBook also calls
  /// this method for each entry of its field 5, inside a sub-item that the caller opens and closes
  /// itself.
  /// </summary>
  static ProtoStoryBookFragment ReadProtoStoryBookFragment(ProtoReader reader) {
    ProtoStoryBookFragment result = new ProtoStoryBookFragment();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 237:
          ProtoBuf.SubItemToken storyBookFragmentToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoStoryBookFragment(reader);
          ProtoReader.EndSubItem(storyBookFragmentToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.prefab = reader.ReadString();
          break;
        case 3:
          result.requiredItem = reader.ReadString();
          break;
        case 4:
          ProtoBuf.SubItemToken requiredExpressionToken = ProtoReader.StartSubItem(reader);
          result.requiredExpression = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(requiredExpressionToken, reader); break;
        case 5:
          result.name = reader.ReadString();
          break;
        case 6:
          result.bookId = reader.ReadString();
          break;
        case 7:
          result.lootTableId = reader.ReadString();
          break;
        case 8:
          result.ruinLocations = reader.ReadString();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a story book record, wrapped in field 238. Its fragments are full messages, so each
  /// repeated entry is opened as a sub-item before ReadProtoStoryBookFragment runs and closed after
  /// it. The two Int64 timestamps are read as raw varints with no unit conversion here.
  /// </summary>
  static ProtoStoryBook ReadProtoStoryBook(ProtoReader reader) {
    ProtoStoryBook result = new ProtoStoryBook();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 238:
          ProtoBuf.SubItemToken storyBookToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoStoryBook(reader);
          ProtoReader.EndSubItem(storyBookToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.icon = reader.ReadString();
          break;
        case 3:
          result.basePrefab = reader.ReadString();
          break;
        case 4:
          result.shape = reader.ReadString();
          break;
        case 5:
          System.Collections.Generic.List<ProtoStoryBookFragment> fragments = new  System.Collections.Generic.List<ProtoStoryBookFragment>();
          int fragmentsFieldNumber = reader.FieldNumber;
          do {
            // Every entry of a repeated message field is length-prefixed on its own, so each entry
            // gets its own token. EndSubItem expects the inner read to stop exactly at the entry's
            // end, which the inner loop reaches by reading until ReadFieldHeader returns 0.
            ProtoBuf.SubItemToken fragmentsToken = ProtoReader.StartSubItem(reader);
            fragments.Add(ReadProtoStoryBookFragment(reader));
            ProtoReader.EndSubItem(fragmentsToken, reader);
          } while (reader.TryReadFieldHeader(fragmentsFieldNumber));
          result.fragments = fragments.ToArray();
          break;
        case 6:
          result.lootTableId = reader.ReadString();
          break;
        case 7:
          result.levelUnlock = reader.ReadInt32();
          break;
        case 8:
          ProtoBuf.SubItemToken visibleExpressionToken = ProtoReader.StartSubItem(reader);
          result.visibleExpression = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(visibleExpressionToken, reader); break;
        case 9:
          ProtoBuf.SubItemToken unlockedExpressionToken = ProtoReader.StartSubItem(reader);
          result.unlockedExpression = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(unlockedExpressionToken, reader); break;
        case 10:
          result.startTimestamp = reader.ReadInt64();
          break;
        case 11:
          result.endTimestamp = reader.ReadInt64();
          break;
        case 12:
          result.earlyAccessItem = reader.ReadString();
          break;
        case 13:
          result.earlyAccessLootTableId = reader.ReadString();
          break;
        case 14:
          result.rootQuestsForReset = reader.ReadString();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads one boost operation. Field 241 is its record wrapper, and ProtoBoost's field 2 also
  /// calls it for each entry. Type and action are enums cast from Int32; fParam, iParam, sParam and
  /// lParam are a float, Int32, string and Int64, each left at its default when absent.
  /// </summary>
  static ProtoBoostOp ReadProtoBoostOp(ProtoReader reader) {
    ProtoBoostOp result = new ProtoBoostOp();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 241:
          ProtoBuf.SubItemToken boostOpToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoBoostOp(reader);
          ProtoReader.EndSubItem(boostOpToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.itemId = reader.ReadString();
          break;
        case 3:
          result.type = ReadBoostOpType(reader);
          break;
        case 4:
          result.action = ReadBoostOpAction(reader);
          break;
        case 5:
          result.fParam = ReadFloat(reader);
          break;
        case 6:
          result.iParam = reader.ReadInt32();
          break;
        case 7:
          result.sParam = reader.ReadString();
          break;
        case 8:
          result.lParam = reader.ReadInt64();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a boost record, wrapped in field 242. The operations in field 2 become an array in the
  /// order they appear in one run.
  /// </summary>
  static ProtoBoost ReadProtoBoost(ProtoReader reader) {
    ProtoBoost result = new ProtoBoost();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 242:
          ProtoBuf.SubItemToken boostToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoBoost(reader);
          ProtoReader.EndSubItem(boostToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          System.Collections.Generic.List<ProtoBoostOp> ops = new  System.Collections.Generic.List<ProtoBoostOp>();
          int opsFieldNumber = reader.FieldNumber;
          do {
            ProtoBuf.SubItemToken opsToken = ProtoReader.StartSubItem(reader);
            ops.Add(ReadProtoBoostOp(reader));
            ProtoReader.EndSubItem(opsToken, reader);
          } while (reader.TryReadFieldHeader(opsFieldNumber));
          result.ops = ops.ToArray();
          break;
        case 3:
          result.initialGrant = reader.ReadInt32();
          break;
        case 4:
          result.source = ReadBoostSource(reader);
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads gift settings, wrapped in field 243. Every field is a scalar, so the wrapper is the only
  /// sub-item opened. A field present twice keeps its last value, since each case simply assigns.
  /// </summary>
  static ProtoGift ReadProtoGift(ProtoReader reader) {
    ProtoGift result = new ProtoGift();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 243:
          ProtoBuf.SubItemToken protGiftToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoGift(reader);
          ProtoReader.EndSubItem(protGiftToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.giftMaxStorage = reader.ReadInt32();
          break;
        case 3:
          result.giftExpirationHours = reader.ReadInt32();
          break;
        case 4:
          result.giftMaxDoobers = reader.ReadInt32();
          break;
        case 5:
          result.giftLifetimeLimit = reader.ReadInt32();
          break;
        case 6:
          result.giftSendCooldown = reader.ReadInt32();
          break;
        case 7:
          result.giftInboxDesc = reader.ReadString();
          break;
        case 8:
          result.isThankable = reader.ReadBoolean();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads an AOE totem record, wrapped in field 244. totemRadius and totemFParam are floats read
  /// through ReadFloat; the other numbers are Int32.
  /// </summary>
  static ProtoAOETotem ReadProtoAOETotem(ProtoReader reader) {
    ProtoAOETotem result = new ProtoAOETotem();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 244:
          ProtoBuf.SubItemToken protoAOETotemToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoAOETotem(reader);
          ProtoReader.EndSubItem(protoAOETotemToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.totemRadius = ReadFloat(reader);
          break;
        case 3:
          result.totemCoolDownMinutes = reader.ReadInt32();
          break;
        case 4:
          result.totemMinutesPerCrown = reader.ReadInt32();
          break;
        case 5:
          result.totemType = reader.ReadString();
          break;
        case 6:
          result.totemIParam = reader.ReadInt32();
          break;
        case 7:
          result.totemFParam = ReadFloat(reader);
          break;
        case 8:
          result.totemLootTableId = reader.ReadString();
          break;
        case 9:
          result.totemIsSellable = reader.ReadBoolean();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a consumable item record, wrapped in field 245. Purchase costs in field 10 form a
  /// repeated map-style field: each entry is a sub-message holding a string key and an Int32 value,
  /// read by ReadKeyValuePair_System_String_System_Int32_.
  /// </summary>
  static ProtoConsumableItem ReadProtoConsumableItem(ProtoReader reader) {
    ProtoConsumableItem result = new ProtoConsumableItem();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 245:
          ProtoBuf.SubItemToken protoConsumableItemToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoConsumableItem(reader);
          ProtoReader.EndSubItem(protoConsumableItemToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.itemName = reader.ReadString();
          break;
        case 3:
          result.maxUses = reader.ReadInt32();
          break;
        case 4:
          result.durationSeconds = reader.ReadInt32();
          break;
        case 5:
          result.gameboardAnchorName = reader.ReadString();
          break;
        case 6:
          result.useItemMarketSettings = reader.ReadBoolean();
          break;
        case 7:
          result.marketIcon = reader.ReadString();
          break;
        case 8:
          result.levelUnlock = reader.ReadInt32();
          break;
        case 9:
          result.marketPriority = reader.ReadInt32();
          break;
        case 10:
          System.Collections.Generic.List<KeyValuePair<String, Int32>> purchaseCosts = new  System.Collections.Generic.List<KeyValuePair<String, Int32>>();
          int purchaseCostsFieldNumber = reader.FieldNumber;
          do {
            ProtoBuf.SubItemToken purchaseCostsToken = ProtoReader.StartSubItem(reader);
            // An entry that lacks field 1 or field 2 is still added, with a null key or a value of
            // 0; no entry is dropped here.
            purchaseCosts.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
            ProtoReader.EndSubItem(purchaseCostsToken, reader);
          } while (reader.TryReadFieldHeader(purchaseCostsFieldNumber));
          result.purchaseCosts = purchaseCosts.ToArray();
          break;
        case 11:
          ProtoBuf.SubItemToken visibleExpressionToken = ProtoReader.StartSubItem(reader);
          result.visibleExpression = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(visibleExpressionToken, reader); break;
        case 12:
          ProtoBuf.SubItemToken buyableExpressionToken = ProtoReader.StartSubItem(reader);
          result.buyableExpression = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(buyableExpressionToken, reader); break;
        case 13:
          result.showInMarket = reader.ReadBoolean();
          break;
        case 14:
          result.marketCategory = reader.ReadString();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads one leaderboard tier reward. Field 246 is its record wrapper, and
  /// ProtoLeaderboardReward's field 3 also reads it for each entry. The percentile is a float taken
  /// as stored.
  /// </summary>
  static ProtoLeaderboardTierReward ReadProtoLeaderboardTierReward(ProtoReader reader) {
    ProtoLeaderboardTierReward result = new ProtoLeaderboardTierReward();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 246:
          ProtoBuf.SubItemToken tierRewardToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoLeaderboardTierReward(reader);
          ProtoReader.EndSubItem(tierRewardToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.leaderboardRewardLoot = reader.ReadString();
          break;
        case 3:
          result.leaderboardRankPercentile = ReadFloat(reader);
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a leaderboard reward, wrapped in field 247, made of a tier name and the nested list of
  /// tier rewards. The two readers nest the same way the messages do.
  /// </summary>
  static ProtoLeaderboardReward ReadProtoLeaderboardReward(ProtoReader reader) {
    ProtoLeaderboardReward result = new ProtoLeaderboardReward();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 247:
          ProtoBuf.SubItemToken axisRewardToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoLeaderboardReward(reader);
          ProtoReader.EndSubItem(axisRewardToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.leaderboardTier = reader.ReadString();
          break;
        case 3:
          System.Collections.Generic.List<ProtoLeaderboardTierReward> leaderboardTierRewards = new  System.Collections.Generic.List<ProtoLeaderboardTierReward>();
          int leaderboardTierRewardsFieldNumber = reader.FieldNumber;
          do {
            ProtoBuf.SubItemToken leaderboardTierRewardsToken = ProtoReader.StartSubItem(reader);
            leaderboardTierRewards.Add(ReadProtoLeaderboardTierReward(reader));
            ProtoReader.EndSubItem(leaderboardTierRewardsToken, reader);
          } while (reader.TryReadFieldHeader(leaderboardTierRewardsFieldNumber));
          result.leaderboardTierRewards = leaderboardTierRewards.ToArray();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a leaderboard task, wrapped in field 248. The task type and leaderboardSParam are
  /// strings, and leaderboardIParam is an Int32, all used as stored.
  /// </summary>
  static ProtoLeaderboardTask ReadProtoLeaderboardTask(ProtoReader reader) {
    ProtoLeaderboardTask result = new ProtoLeaderboardTask();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 248:
          ProtoBuf.SubItemToken axisTaskToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoLeaderboardTask(reader);
          ProtoReader.EndSubItem(axisTaskToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.leaderboardTaskType = reader.ReadString();
          break;
        case 3:
          result.leaderboardSParam = reader.ReadString();
          break;
        case 4:
          result.leaderboardIParam = reader.ReadInt32();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a leaderboard record, wrapped in field 249. It gathers two repeated message fields,
  /// rewards and tasks, each from its own run of entries. Start time, duration and max points are
  /// Int64; the remaining fields are strings.
  /// </summary>
  static ProtoLeaderboard ReadProtoLeaderboard(ProtoReader reader) {
    ProtoLeaderboard result = new ProtoLeaderboard();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 249:
          ProtoBuf.SubItemToken SortedLeaderbOardToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoLeaderboard(reader);
          ProtoReader.EndSubItem(SortedLeaderbOardToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          System.Collections.Generic.List<ProtoLeaderboardReward> leaderboardRewards = new  System.Collections.Generic.List<ProtoLeaderboardReward>();
          int leaderboardRewardsFieldNumber = reader.FieldNumber;
          do {
            ProtoBuf.SubItemToken leaderboardRewardsToken = ProtoReader.StartSubItem(reader);
            leaderboardRewards.Add(ReadProtoLeaderboardReward(reader));
            ProtoReader.EndSubItem(leaderboardRewardsToken, reader);
          } while (reader.TryReadFieldHeader(leaderboardRewardsFieldNumber));
          result.leaderboardRewards = leaderboardRewards.ToArray();
          break;
        case 3:
          System.Collections.Generic.List<ProtoLeaderboardTask> leaderboardTasks = new  System.Collections.Generic.List<ProtoLeaderboardTask>();
          int leaderboardTasksFieldNumber = reader.FieldNumber;
          do {
            ProtoBuf.SubItemToken leaderboardTasksToken = ProtoReader.StartSubItem(reader);
            leaderboardTasks.Add(ReadProtoLeaderboardTask(reader));
            ProtoReader.EndSubItem(leaderboardTasksToken, reader);
          } while (reader.TryReadFieldHeader(leaderboardTasksFieldNumber));
          result.leaderboardTasks = leaderboardTasks.ToArray();
          break;
        case 4:
          result.leaderboardStartTimeStamp = reader.ReadInt64();
          break;
        case 5:
          result.leaderboardDuration = reader.ReadInt64();
          break;
        case 6:
          result.leaderboardChallengeTip = reader.ReadString();
          break;
        case 7:
          result.leaderboardToolTip = reader.ReadString();
          break;
        case 8:
          result.leaderboardIcon = reader.ReadString();
          break;
        case 9:
          result.leaderboardChallengeName = reader.ReadString();
          break;
        case 10:
          result.leaderboardChallengeType = reader.ReadString();
          break;
        case 11:
          result.leaderboardMOTDText = reader.ReadString();
          break;
        case 12:
          result.leaderboardMaxPoints = reader.ReadInt64();
          break;
        case 13:
          result.DLCBundleAndVersion = reader.ReadString();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads a game event record, wrapped in field 250. Modules and rewards are repeated messages.
  /// Each module goes through ReadProtoGameEventModule, which can return a derived module type, so
  /// the modules array may hold mixed kinds.
  /// </summary>
  static ProtoGameEvent ReadProtoGameEvent(ProtoReader reader) {
    ProtoGameEvent result = new ProtoGameEvent();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 250:
          ProtoBuf.SubItemToken eventToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoGameEvent(reader);
          ProtoReader.EndSubItem(eventToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          System.Collections.Generic.List<ProtoGameEventModule> modules = new  System.Collections.Generic.List<ProtoGameEventModule>();
          int modulesFieldNumber = reader.FieldNumber;
          do {
            ProtoBuf.SubItemToken modulesToken = ProtoReader.StartSubItem(reader);
            modules.Add(ReadProtoGameEventModule(reader));
            ProtoReader.EndSubItem(modulesToken, reader);
          } while (reader.TryReadFieldHeader(modulesFieldNumber));
          result.modules = modules.ToArray();
          break;
        case 3:
          System.Collections.Generic.List<ProtoGameEventReward> rewards = new  System.Collections.Generic.List<ProtoGameEventReward>();
          int rewardsFieldNumber = reader.FieldNumber;
          do {
            ProtoBuf.SubItemToken rewardsToken = ProtoReader.StartSubItem(reader);
            rewards.Add(ReadProtoGameEventReward(reader));
            ProtoReader.EndSubItem(rewardsToken, reader);
          } while (reader.TryReadFieldHeader(rewardsFieldNumber));
          result.rewards = rewards.ToArray();
          break;
        case 4:
          result.showHud = reader.ReadBoolean();
          break;
        case 5:
          result.startTimestamp = reader.ReadInt64();
          break;
        case 6:
          result.hero = reader.ReadString();
          break;
        case 7:
          ProtoBuf.SubItemToken requirementsExpressionToken = ProtoReader.StartSubItem(reader);
          result.requirementsExpression = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(requirementsExpressionToken, reader); break;
        case 8:
          result.tutorialDialog = reader.ReadString();
          break;
        case 9:
          result.introDialog = reader.ReadString();
          break;
        case 10:
          result.introDialogStoryPanelImage = reader.ReadString();
          break;
        case 11:
          result.hudPrefab = reader.ReadString();
          break;
        case 12:
          result.endingDialog = reader.ReadString();
          break;
        case 13:
          result.endingDialogStoryPanelImage = reader.ReadString();
          break;
        case 14:
          result.endedSellItems = reader.ReadBoolean();
          break;
        case 15:
          result.hideInEventCenter = reader.ReadBoolean();
          break;
        case 16:
          result.DLCBundleAndVersion = reader.ReadString();
          break;
        case 17:
          result.moduleSortMethod = reader.ReadString();
          break;
        case 18:
          result.guideFormat = reader.ReadString();
          break;
        case 19:
          result.weeklyChallengeWrapperQuest = reader.ReadString();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads one event module. Fields 253 and 266 carry a quest module or a collection module: that
  /// kind's reader builds the object, it replaces result, and fields that follow at this level are
  /// set on the derived object. A module with neither field stays a plain ProtoGameEventModule.
  /// </summary>
  static ProtoGameEventModule ReadProtoGameEventModule(ProtoReader reader) {
    ProtoGameEventModule result = new ProtoGameEventModule();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 253:
          ProtoBuf.SubItemToken questModuleToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoGameEventQuestModule(reader);
          ProtoReader.EndSubItem(questModuleToken, reader); break;
        case 266:
          ProtoBuf.SubItemToken collectionModuleToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoGameEventCollectionModule(reader);
          ProtoReader.EndSubItem(collectionModuleToken, reader); break;
        case 1:
          result.moduleId = reader.ReadString();
          break;
        case 2:
          System.Collections.Generic.List<ProtoGameEventReward> rewards = new  System.Collections.Generic.List<ProtoGameEventReward>();
          int rewardsFieldNumber = reader.FieldNumber;
          do {
            ProtoBuf.SubItemToken rewardsToken = ProtoReader.StartSubItem(reader);
            rewards.Add(ReadProtoGameEventReward(reader));
            ProtoReader.EndSubItem(rewardsToken, reader);
          } while (reader.TryReadFieldHeader(rewardsFieldNumber));
          result.rewards = rewards.ToArray();
          break;
        case 3:
          ProtoBuf.SubItemToken requirementsExpressionToken = ProtoReader.StartSubItem(reader);
          result.requirementsExpression = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(requirementsExpressionToken, reader); break;
        case 4:
          result.lengthInSeconds = reader.ReadInt32();
          break;
        case 5:
          result.introDialog = reader.ReadString();
          break;
        case 6:
          result.introDialogStoryPanelImage = reader.ReadString();
          break;
        case 7:
          result.moduleCardPrefab = reader.ReadString();
          break;
        case 8:
          result.hudPrefab = reader.ReadString();
          break;
        case 9:
          result.endingDialog = reader.ReadString();
          break;
        case 10:
          result.endingDialogStoryPanelImage = reader.ReadString();
          break;
        case 11:
          result.moduleIcon = reader.ReadString();
          break;
        case 12:
          result.guideTipIcons = reader.ReadString();
          break;
        case 13:
          result.guideTips = reader.ReadString();
          break;
        case 14:
          ProtoBuf.SubItemToken expirationExpressionToken = ProtoReader.StartSubItem(reader);
          result.expirationExpression = ReadProtoExpression(reader);
          ProtoReader.EndSubItem(expirationExpressionToken, reader); break;
        case 15:
          result.earlyUnlockItem = reader.ReadString();
          break;
        case 16:
          result.earlyUnlockAmount = reader.ReadInt32();
          break;
        case 17:
          result.DLCBundleAndVersion = reader.ReadString();
          break;
        case 18:
          result.ShowStoryPanelWhenCompleted = reader.ReadBoolean();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads one event reward. Field 252 is its record wrapper. ReadProtoGameEvent and
  /// ReadProtoGameEventModule also call it for each entry of their reward lists, inside sub-items
  /// they open themselves.
  /// </summary>
  static ProtoGameEventReward ReadProtoGameEventReward(ProtoReader reader) {
    ProtoGameEventReward result = new ProtoGameEventReward();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 252:
          ProtoBuf.SubItemToken protoGameEventRewardToken = ProtoReader.StartSubItem(reader);
          result = ReadProtoGameEventReward(reader);
          ProtoReader.EndSubItem(protoGameEventRewardToken, reader); break;
        case 1:
          result.sortKey = reader.ReadInt32();
          break;
        case 2:
          result.lootTableId = reader.ReadString();
          break;
        case 3:
          result.rewardItem = reader.ReadString();
          break;
        case 4:
          result.isMysterious = reader.ReadBoolean();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// The data file holds one ProtoDatabase; it is the only root type this model reads. The game
  /// never writes the format.
  /// </summary>
  protected override int GetKeyImpl(Type key) {
    // Any other type gets -1, which tells the TypeModel base class that this model has no key for
    // it.
    return key == typeof(ProtoDatabase) ? 0 : -1;
  }

  protected override object Deserialize(int key, object value, ProtoReader source) {
    // Key 0 is the only key GetKeyImpl hands out. The incoming value is ignored, so reading always
    // builds a fresh database rather than merging into an existing one. Any other key yields null.
    return key == 0 ? ReadProtoDatabase(source) : null;
  }

  protected override void Serialize(int key, object value, ProtoWriter dest) {
    throw new NotSupportedException("SVProtoSerializer2 only reads the data file.");
  }

  /// <summary>
  /// Field 1 repeats one entry per record: the record's id and the record itself. The id becomes
  /// the record's id; a later entry with the same id replaces an earlier one.
  /// </summary>
  static ProtoDatabase ReadProtoDatabase(ProtoReader reader) {
    // Only field 1 is read. Each entry is a sub-message, and it is closed by EndSubItem before the
    // entry is stored.
    ProtoDatabase result = new ProtoDatabase();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 1:
          ProtoBuf.SubItemToken datasToken = ProtoReader.StartSubItem(reader);
          KeyValuePair<string, ProtoData> entry = ReadKeyValuePair_System_String_ProtoData_(reader);
          ProtoReader.EndSubItem(datasToken, reader);
          // An entry missing its key (field 1) or its record (field 2) is dropped without error.
          if (entry.Key != null && entry.Value != null) {
            entry.Value.id = entry.Key;
            result.datas[entry.Key] = entry.Value;
          }
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Reads one database entry. The record in field 2 is copied out as raw bytes instead of being
  /// read in place, because ReadProtoData scans the record twice: once to find its subtype number,
  /// then again to read it. If a field repeats, its last occurrence wins; a missing field leaves
  /// null.
  /// </summary>
  static KeyValuePair<string, ProtoData> ReadKeyValuePair_System_String_ProtoData_(ProtoReader reader) {
    string key = null;
    ProtoData value = null;
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 1:
          key = reader.ReadString();
          break;
        case 2:
          // AppendBytes with null reads the length-delimited payload into a new array, leaving the
          // reader positioned after it.
          value = ReadProtoData(ProtoReader.AppendBytes(null, reader));
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return new KeyValuePair<string, ProtoData>(key, value);
  }

  /// <summary>
  /// Reads a string-to-Int32 pair, used for purchase costs. A missing key leaves null, and a
  /// missing value leaves 0, so a missing value reads the same as a stored 0.
  /// </summary>
  static KeyValuePair<string, int> ReadKeyValuePair_System_String_System_Int32_(ProtoReader reader) {
    string key = null;
    int value = 0;
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 1:
          key = reader.ReadString();
          break;
        case 2:
          value = reader.ReadInt32();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return new KeyValuePair<string, int>(key, value);
  }

  /// <summary>
  /// One record, from its message: the subtype field in it names the record's kind. A kind with a
  /// Read method of its own is read by it; any other kind by protobuf-net's runtime model, which
  /// knows every kind from [ProtoDerivedFromData].
  /// </summary>
  static ProtoData ReadProtoData(byte[] message) {
    // TryGetValue leaves read null when no Read method is registered for the number, which selects
    // the runtime-model path. FindSubtypeNumber returns 0 when it finds no known subtype field.
    MethodInfo read;
    ProtoReaders.TryGetValue(FindSubtypeNumber(message), out read);
    // Both paths read the record from the start of a fresh stream, so where the earlier scan
    // stopped does not matter.
    using (MemoryStream ms = new MemoryStream(message)) {
      if (read == null) {
        // The runtime model picks the concrete type from the subtype field itself, using the
        // subtypes registered in CreateRuntimeModel.
        return (ProtoData)RuntimeModel.Deserialize(ms, null, typeof(ProtoData));
      }
      using (ProtoReader reader = ProtoReader.Create(ms, null, null)) {
        // The Read method is invoked through reflection with the reader as its only argument. An
        // exception thrown inside it arrives wrapped in a TargetInvocationException.
        return (ProtoData)read.Invoke(null, new object[] { reader });
      }
    }
  }

  /// <summary>
  /// Returns the first top-level field number in the record that is a known subtype number. Every
  /// other field's payload is skipped without being parsed. For example, a record holding field 1
  /// and then field 231 returns 231 when 231 is registered. Returns 0 when no such field is
  /// present.
  /// </summary>
  static int FindSubtypeNumber(byte[] message) {
    using (MemoryStream ms = new MemoryStream(message))
    using (ProtoReader reader = ProtoReader.Create(ms, null, null)) {
      int num;
      while ((num = reader.ReadFieldHeader()) > 0) {
        if (ProtoDataSubtypes.ContainsKey(num)) {
          // The scan stops here, so later fields are never examined, even a second subtype field.
          return num;
        }
        reader.SkipField();
      }
    }
    return 0;
  }

  /// <summary>
  /// Cache behind ProtoDataSubtypes; it stays null until the first read.
  /// </summary>
  static Dictionary<int, Type> _protoDataSubtypes;
  /// <summary>
  /// Cache behind ProtoReaders, filled from ProtoDataSubtypes.
  /// </summary>
  static Dictionary<int, MethodInfo> _protoReaders;
  /// <summary>
  /// Cache behind RuntimeModel.
  /// </summary>
  static RuntimeTypeModel _runtimeModel;

  /// <summary>
  /// The kinds of record under ProtoData, by subtype number.
  /// </summary>
  static Dictionary<int, Type> ProtoDataSubtypes {
    get {
      // Built once by scanning every type in ProtoData's assembly. The false argument looks only
      // at attributes on the type itself, not ones inherited from a base class. Only types whose
      // attribute names ProtoData itself as the base are kept. If two types share a number, the
      // later one in GetTypes order wins.
      if (_protoDataSubtypes == null) {
        _protoDataSubtypes = new Dictionary<int, Type>();
        foreach (Type type in typeof(ProtoData).Assembly.GetTypes()) {
          ProtoDerivedFromDataAttribute derived = (ProtoDerivedFromDataAttribute)Attribute.GetCustomAttribute(type, typeof(ProtoDerivedFromDataAttribute), false);
          if (derived != null && derived.BaseType == typeof(ProtoData)) {
            _protoDataSubtypes[derived.Number] = type;
          }
        }
      }
      return _protoDataSubtypes;
    }
  }

  static Dictionary<int, MethodInfo> ProtoReaders {
    get {
      if (_protoReaders == null) {
        // Maps a subtype number to a static non-public method of this class that takes one
        // ProtoReader and is named Read plus the type's name; for example, ProtoAutopop maps to
        // ReadProtoAutopop. A kind with no such method is left out and goes to the runtime model,
        // so renaming a Read method silently moves that kind to the runtime path.
        _protoReaders = new Dictionary<int, MethodInfo>();
        foreach (KeyValuePair<int, Type> subtype in ProtoDataSubtypes) {
          MethodInfo read = typeof(SVProtoSerializer2).GetMethod("Read" + subtype.Value.Name, BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeof(ProtoReader) }, null);
          if (read != null) {
            _protoReaders[subtype.Key] = read;
          }
        }
      }
      return _protoReaders;
    }
  }

  static RuntimeTypeModel RuntimeModel {
    get {
      // Built on first use, because CreateRuntimeModel scans the whole assembly on every call.
      if (_runtimeModel == null) {
        _runtimeModel = CreateRuntimeModel();
      }
      return _runtimeModel;
    }
  }

  /// <summary>
  /// protobuf-net's runtime model of the data file, with every subtype that [ProtoDerivedFromData]
  /// names. The tool that writes the data file uses it too.
  /// </summary>
  public static RuntimeTypeModel CreateRuntimeModel() {
    // Unlike ProtoDataSubtypes, this registers every [ProtoDerivedFromData] type under whichever
    // base it names, so hierarchies below ProtoData are known to the runtime model too. Add with
    // true lets protobuf-net apply the type's own attributes. AddSubType gives the derived type
    // the same number that FindSubtypeNumber looks for.
    RuntimeTypeModel model = RuntimeTypeModel.Create();
    foreach (Type type in typeof(ProtoData).Assembly.GetTypes()) {
      ProtoDerivedFromDataAttribute derived = (ProtoDerivedFromDataAttribute)Attribute.GetCustomAttribute(type, typeof(ProtoDerivedFromDataAttribute), false);
      if (derived != null) {
        model.Add(derived.BaseType, true).AddSubType(derived.Number, type);
      }
    }
    return model;
  }

  /// <summary>
  /// Reads an expression message whose only known field is the expression string in field 1. A
  /// message without that field leaves expression as new ProtoExpression() set it.
  /// </summary>
  static ProtoExpression ReadProtoExpression(ProtoReader reader) {
    ProtoExpression result = new ProtoExpression();
    int num;
    while ((num = reader.ReadFieldHeader()) > 0) {
      switch (num) {
        case 1:
          result.expression = reader.ReadString();
          break;
        default:
          reader.SkipField();
          break;
      }
    }
    return result;
  }

  /// <summary>
  /// Shared by every float field in the Read methods; ReadSingle takes the value as stored.
  /// </summary>
  static float ReadFloat(ProtoReader reader) {
    return reader.ReadSingle();
  }

  /// <summary>
  /// Enum fields are varints cast straight to the enum type, with no check that the number names a
  /// member, so an unknown number is kept as it is.
  /// </summary>
  static BoostOpType ReadBoostOpType(ProtoReader reader) {
    return (BoostOpType)reader.ReadInt32();
  }

  static BoostOpAction ReadBoostOpAction(ProtoReader reader) {
    return (BoostOpAction)reader.ReadInt32();
  }

  static BoostSource ReadBoostSource(ProtoReader reader) {
    return (BoostSource)reader.ReadInt32();
  }

  static DLCBundleLocation ReadDLCBundleLocation(ProtoReader reader) {
    return (DLCBundleLocation)reader.ReadInt32();
  }

  static DragonMerchantOrderLength ReadDragonMerchantOrderLength(ProtoReader reader) {
    return (DragonMerchantOrderLength)reader.ReadInt32();
  }

  static MultiTendBehaviorOnFinish ReadMultiTendBehaviorOnFinish(ProtoReader reader) {
    return (MultiTendBehaviorOnFinish)reader.ReadInt32();
  }

  static ComplexMerchantItemDifficulty ReadComplexMerchantItemDifficulty(ProtoReader reader) {
    return (ComplexMerchantItemDifficulty)reader.ReadInt32();
  }
}
