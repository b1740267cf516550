/*
 * Rebuilds the game-event, collection, multi-tend, merchant-bonus and complex-merchant object
 * graphs from a protobuf-net stream by hand, one static reader per type. Every reader creates a
 * fresh object and loops over field headers until its sub-message or the stream ends, dispatching
 * on the field number. Nested messages are read by bracketing a call to another reader with
 * StartSubItem and EndSubItem, so a parent reader drives its children depth-first through the same
 * ProtoReader. Runs of a repeated field are gathered into a List and stored as an array. Unknown
 * field numbers are skipped.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
public partial class SVProtoSerializer2 : TypeModel {
	#region SubTypes & Builders
	/// <summary>
	/// Decodes one quest-module message from the reader's current position and returns the
	/// populated object. It is called on a reader already limited to this message, so it stops at
	/// that message's end rather than consuming the rest of the stream. Fields that never appear
	/// keep whatever the parameterless constructor gives them.
	/// </summary>
	private static ProtoGameEventQuestModule ReadProtoGameEventQuestModule(ProtoReader reader) {
		var obj = new ProtoGameEventQuestModule();
		int num;
		// ReadFieldHeader yields 0 once the current sub-item or stream is exhausted, which ends
		// the loop. A scalar field that appears twice is simply overwritten, so the last
		// occurrence wins.
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				// Field 253 carries a nested message of this same type. The recursive result
				// replaces obj outright, so anything assigned before field 253 belongs to the
				// discarded object. Anything read after it is written onto the nested one. For
				// example, with moduleId, then 253, then lengthInSeconds, the returned object has
				// the nested moduleId and the outer lengthInSeconds.
				case 253: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoGameEventQuestModule(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.moduleId = reader.ReadString();
					break;
				// Each reward is its own length-delimited sub-message. The do-while reads the
				// first element under the header already consumed. TryReadFieldHeader then
				// consumes the next header only if it is also field 2, so a contiguous run such as
				// 2,2,2 gives three rewards. Any other number is left for the outer loop. A fresh
				// list is made on every entry, so a later, separate run of field 2 replaces the
				// earlier array instead of appending to it.
				case 2: {
					var list = new List<ProtoGameEventReward>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoGameEventReward(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.rewards = list.ToArray();
					break;
				}
				// The requirements expression is a nested message. StartSubItem returns a token
				// that must be handed back to EndSubItem so the outer message's read limit is
				// restored before the next header is read.
				case 3: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj.requirementsExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 4:
					obj.lengthInSeconds = reader.ReadInt32();
					break;
				case 5:
					obj.introDialog = reader.ReadString();
					break;
				case 6:
					obj.introDialogStoryPanelImage = reader.ReadString();
					break;
				case 7:
					obj.moduleCardPrefab = reader.ReadString();
					break;
				case 8:
					obj.hudPrefab = reader.ReadString();
					break;
				case 9:
					obj.endingDialog = reader.ReadString();
					break;
				case 10:
					obj.endingDialogStoryPanelImage = reader.ReadString();
					break;
				case 11:
					obj.moduleIcon = reader.ReadString();
					break;
				case 12:
					obj.guideTipIcons = reader.ReadString();
					break;
				case 13:
					obj.guideTips = reader.ReadString();
					break;
				case 14: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj.expirationExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 15:
					obj.earlyUnlockItem = reader.ReadString();
					break;
				case 16:
					obj.earlyUnlockAmount = reader.ReadInt32();
					break;
				case 17:
					obj.DLCBundleAndVersion = reader.ReadString();
					break;
				case 18:
					obj.ShowStoryPanelWhenCompleted = reader.ReadBoolean();
					break;
				// Numbers 100 to 102 hold the quest-specific data, while 1 to 18 match the
				// collection module's layout field for field.
				case 100:
					obj.quests = reader.ReadString();
					break;
				case 101:
					obj.questChainBackgroundImage = reader.ReadString();
					break;
				case 102:
					obj.repeatableQuests = reader.ReadBoolean();
					break;
				// An unrecognised number, including one of this reader's gaps such as 19 to 99, is
				// skipped according to its wire type. Newer data with extra fields can therefore
				// still be read here.
				default:
					reader.SkipField();
					break;
			}
		}
		// The object is returned even if no header was read at all, so an empty sub-message yields
		// a default-constructed module.
		return obj;
	}
	/// <summary>
	/// Decodes a collection module. Fields 1 to 18 are read exactly as in the quest-module reader,
	/// followed by collection-specific strings from 100 to 107. The two readers share no code, so a
	/// change to the common numbers has to be made in both.
	/// </summary>
	private static ProtoGameEventCollectionModule ReadProtoGameEventCollectionModule(ProtoReader reader) {
		var obj = new ProtoGameEventCollectionModule();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				// Field 266 nests another collection module whose result replaces obj, with the
				// same loss of earlier assignments as the quest module's field 253.
				case 266: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoGameEventCollectionModule(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.moduleId = reader.ReadString();
					break;
				// Rewards use the same contiguous-run rule: a later, separate run of field 2
				// replaces the array rather than extending it.
				case 2: {
					var list = new List<ProtoGameEventReward>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoGameEventReward(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.rewards = list.ToArray();
					break;
				}
				case 3: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj.requirementsExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 4:
					obj.lengthInSeconds = reader.ReadInt32();
					break;
				case 5:
					obj.introDialog = reader.ReadString();
					break;
				case 6:
					obj.introDialogStoryPanelImage = reader.ReadString();
					break;
				case 7:
					obj.moduleCardPrefab = reader.ReadString();
					break;
				case 8:
					obj.hudPrefab = reader.ReadString();
					break;
				case 9:
					obj.endingDialog = reader.ReadString();
					break;
				case 10:
					obj.endingDialogStoryPanelImage = reader.ReadString();
					break;
				case 11:
					obj.moduleIcon = reader.ReadString();
					break;
				case 12:
					obj.guideTipIcons = reader.ReadString();
					break;
				case 13:
					obj.guideTips = reader.ReadString();
					break;
				case 14: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj.expirationExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 15:
					obj.earlyUnlockItem = reader.ReadString();
					break;
				case 16:
					obj.earlyUnlockAmount = reader.ReadInt32();
					break;
				case 17:
					obj.DLCBundleAndVersion = reader.ReadString();
					break;
				case 18:
					obj.ShowStoryPanelWhenCompleted = reader.ReadBoolean();
					break;
				// Fields 100 to 107 are all plain strings, and each is stored as read with no
				// further checking.
				case 100:
					obj.collectionItems = reader.ReadString();
					break;
				case 101:
					obj.defaultProgressIconName = reader.ReadString();
					break;
				case 102:
					obj.hatchScreenPrefab = reader.ReadString();
					break;
				case 103:
					obj.hatchItemPrefab = reader.ReadString();
					break;
				case 104:
					obj.hatchLootTableId = reader.ReadString();
					break;
				case 105:
					obj.collectionItemCardPrefab = reader.ReadString();
					break;
				case 106:
					obj.collectionIngredientCardPrefab = reader.ReadString();
					break;
				case 107:
					obj.jackpotLootTableId = reader.ReadString();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes a boost-reward entry, which is an element of a tier's boostRewards array. Field 254
	/// nests another entry of the same type and replaces obj. Fields 1 to 3 are varint or string
	/// reads.
	/// </summary>
	private static ProtoGCBoostReward ReadProtoGCBoostReward(ProtoReader reader) {
		var obj = new ProtoGCBoostReward();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 254: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoGCBoostReward(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.stage = reader.ReadInt32();
					break;
				case 3:
					obj.boostId = reader.ReadString();
					break;
				case 4:
					// The float is read through the class's own ReadFloat helper instead of a
					// reader method. Any change to how floats are encoded must therefore match
					// that helper.
					obj.percentage = ReadFloat(reader);
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes one tier. It combines scalar settings with a repeated list of boost rewards, and
	/// field 255 nests a replacement tier.
	/// </summary>
	private static ProtoGCTier ReadProtoGCTier(ProtoReader reader) {
		var obj = new ProtoGCTier();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 255: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoGCTier(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.stage = reader.ReadInt32();
					break;
				case 3:
					obj.weightPercentage = ReadFloat(reader);
					break;
				case 4:
					obj.lootTableId = reader.ReadString();
					break;
				case 5:
					obj.wsBoostAmount = reader.ReadInt32();
					break;
				case 6:
					// Unlike the item reader's timeWeightInSeconds, this value is read as a 64-bit
					// integer. The two readers are not interchangeable if the wire type differs.
					obj.minTimeWeightInSeconds = reader.ReadInt64();
					break;
				// Each boost reward is read through its own sub-item and collected by the same
				// TryReadFieldHeader run loop. The tier therefore holds only the last contiguous
				// run of field 7.
				case 7: {
					var list = new List<ProtoGCBoostReward>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoGCBoostReward(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.boostRewards = list.ToArray();
					break;
				}
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes a single item entry made of a sort key, an item id and a 32-bit time weight. Field
	/// 256 nests a replacement item.
	/// </summary>
	private static ProtoGCItem ReadProtoGCItem(ProtoReader reader) {
		var obj = new ProtoGCItem();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 256: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoGCItem(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.itemId = reader.ReadString();
					break;
				case 3:
					obj.timeWeightInSeconds = reader.ReadInt32();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes the top-level container. It holds a sort key, a prefab name, and two independent
	/// repeated lists: items in field 2 and tiers in field 3. Field 257 nests a replacement
	/// container.
	/// </summary>
	private static ProtoGC ReadProtoGC(ProtoReader reader) {
		var obj = new ProtoGC();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 257: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoGC(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2: {
					var list = new List<ProtoGCItem>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoGCItem(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.items = list.ToArray();
					break;
				}
				// Tiers get their own list and run loop. If field 2 and field 3 entries are
				// interleaved on the wire, each new run rebuilds its array from scratch, and only
				// the final run of each field survives.
				case 3: {
					var list = new List<ProtoGCTier>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoGCTier(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.tiers = list.ToArray();
					break;
				}
				case 4:
					obj.prefab = reader.ReadString();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes a multi-tend definition, the widest reader here. Its scalars cover market, limits,
	/// pricing and expiry. Its nested data covers two expressions, purchase costs, items, stages
	/// and evolutions. Field 258 nests a replacement definition.
	/// </summary>
	private static ProtoMultiTend ReadProtoMultiTend(ProtoReader reader) {
		var obj = new ProtoMultiTend();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 258: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoMultiTend(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.icon = reader.ReadString();
					break;
				case 3:
					obj.prefab = reader.ReadString();
					break;
				case 4:
					obj.marketIcon = reader.ReadString();
					break;
				// Purchase costs are string-to-int pairs, each in its own sub-message decoded by
				// the pair helper. Contiguous pairs become one array, and pairs with the same key
				// are all kept, not merged.
				case 5: {
					var list = new List<KeyValuePair<string, int>>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.purchaseCosts = list.ToArray();
					break;
				}
				// Numbers 6 to 10 have no case, so they reach SkipField like any unknown field.
				case 11:
					obj.levelUnlock = reader.ReadInt32();
					break;
				case 12:
					obj.showInSpecial = reader.ReadBoolean();
					break;
				case 13:
					obj.showInMarket = reader.ReadBoolean();
					break;
				case 14:
					obj.marketPriority = reader.ReadInt32();
					break;
				case 15:
					obj.maxInstances = reader.ReadInt32();
					break;
				case 16: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj.visibleExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 17: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj.buyableExpression = ReadProtoExpression(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 18:
					obj.groupName = reader.ReadString();
					break;
				case 19:
					obj.groupLimit = reader.ReadInt32();
					break;
				case 20:
					obj.buildItem = reader.ReadString();
					break;
				case 21:
					obj.buildAmount = reader.ReadInt32();
					break;
				case 22:
					obj.sellPrice = reader.ReadInt32();
					break;
				case 23:
					obj.suppressAvailabilityAlert = reader.ReadBoolean();
					break;
				case 24:
					obj.holiday = reader.ReadBoolean();
					break;
				case 25:
					obj.name = reader.ReadString();
					break;
				case 26:
					obj.description = reader.ReadString();
					break;
				case 27:
					// The behaviour-on-finish value is converted by a dedicated helper rather than
					// a raw integer read, so the helper decides how wire values map onto the enum.
					obj.behaviorOnFinish = ReadMultiTendBehaviorOnFinish(reader);
					break;
				case 28:
					obj.maxTends = reader.ReadInt32();
					break;
				case 29:
					obj.questCategoryName = reader.ReadString();
					break;
				case 30:
					obj.ExpirationDuration = reader.ReadInt64();
					break;
				case 31:
					obj.FailedCrownBuyout = reader.ReadInt32();
					break;
				// Items, stages and evolutions each get their own list and run loop, built from
				// their own element readers. Each array reflects only the last contiguous run of
				// its field number.
				case 32: {
					var list = new List<ProtoMultiTendItem>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoMultiTendItem(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.items = list.ToArray();
					break;
				}
				case 33: {
					var list = new List<ProtoMultiTendStage>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoMultiTendStage(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.stages = list.ToArray();
					break;
				}
				case 34: {
					var list = new List<ProtoMultiTendEvolve>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoMultiTendEvolve(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.evolutions = list.ToArray();
					break;
				}
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes one multi-tend item: the item id, its tend value and two loot-table ids. Field 259
	/// nests a replacement item.
	/// </summary>
	private static ProtoMultiTendItem ReadProtoMultiTendItem(ProtoReader reader) {
		var obj = new ProtoMultiTendItem();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 259: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoMultiTendItem(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.itemId = reader.ReadString();
					break;
				case 3:
					obj.tendValue = reader.ReadInt32();
					break;
				case 4:
					obj.tendLootTableId = reader.ReadString();
					break;
				case 5:
					obj.finishLootTableId = reader.ReadString();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes one stage entry pairing a stage number with a prefab name. Field 260 nests a
	/// replacement.
	/// </summary>
	private static ProtoMultiTendStage ReadProtoMultiTendStage(ProtoReader reader) {
		var obj = new ProtoMultiTendStage();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 260: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoMultiTendStage(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.stage = reader.ReadInt32();
					break;
				case 3:
					obj.prefabName = reader.ReadString();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes one evolution entry. Its replacement tag is 271, not the next number after the stage
	/// reader's 260, so the nesting tags follow no simple order by type.
	/// </summary>
	private static ProtoMultiTendEvolve ReadProtoMultiTendEvolve(ProtoReader reader) {
		var obj = new ProtoMultiTendEvolve();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 271: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoMultiTendEvolve(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.percentage = ReadFloat(reader);
					break;
				case 3:
					obj.prefabName = reader.ReadString();
					break;
				case 4:
					obj.evolutionId = reader.ReadString();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes a market-category override that maps a market item id to a new category name. Field
	/// 262 nests a replacement.
	/// </summary>
	private static ProtoMarketCategoryOverride ReadProtoMarketCategoryOverride(ProtoReader reader) {
		var obj = new ProtoMarketCategoryOverride();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 262: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoMarketCategoryOverride(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.marketItemId = reader.ReadString();
					break;
				case 3:
					obj.newCategory = reader.ReadString();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes a merchant bonus. It holds two 64-bit expiration values, a float velocity bonus, and
	/// repeated tiers and places, each read through its own element reader. Field 263 nests a
	/// replacement.
	/// </summary>
	private static ProtoMerchantBonus ReadProtoMerchantBonus(ProtoReader reader) {
		var obj = new ProtoMerchantBonus();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 263: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoMerchantBonus(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.bonusExpirationTime = reader.ReadInt64();
					break;
				case 3:
					obj.velocityExpirationTime = reader.ReadInt64();
					break;
				case 4:
					obj.velocityBonus = ReadFloat(reader);
					break;
				case 5: {
					var list = new List<ProtoMerchantBonusTier>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoMerchantBonusTier(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.tiers = list.ToArray();
					break;
				}
				case 6: {
					var list = new List<ProtoMerchantBonusPlace>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoMerchantBonusPlace(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.places = list.ToArray();
					break;
				}
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes one bonus tier with its tier number, loot table and meter length. Field 264 nests a
	/// replacement.
	/// </summary>
	private static ProtoMerchantBonusTier ReadProtoMerchantBonusTier(ProtoReader reader) {
		var obj = new ProtoMerchantBonusTier();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 264: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoMerchantBonusTier(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.tier = reader.ReadInt32();
					break;
				case 3:
					obj.lootTableId = reader.ReadString();
					break;
				case 4:
					obj.meterLength = reader.ReadInt32();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes one place entry, which is just a sort key and a place string. Field 265 nests a
	/// replacement.
	/// </summary>
	private static ProtoMerchantBonusPlace ReadProtoMerchantBonusPlace(ProtoReader reader) {
		var obj = new ProtoMerchantBonusPlace();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 265: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoMerchantBonusPlace(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.place = reader.ReadString();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes a complex merchant. It holds cooldown times and crown amounts for matchups and for
	/// the second item pool, plus three repeated lists read through their element readers. Field
	/// 267 nests a replacement.
	/// </summary>
	private static ProtoComplexMerchant ReadProtoComplexMerchant(ProtoReader reader) {
		var obj = new ProtoComplexMerchant();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 267: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoComplexMerchant(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.prefab = reader.ReadString();
					break;
				case 3:
					obj.matchupCooldownTime = reader.ReadInt32();
					break;
				case 4:
					obj.matchupCooldownCrownAmount = reader.ReadInt32();
					break;
				case 5:
					obj.zrtCooldownTime = reader.ReadInt32();
					break;
				case 6:
					obj.zrtCooldownCrownAmount = reader.ReadInt32();
					break;
				case 7: {
					var list = new List<ProtoComplexMerchantMatchupItem>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoComplexMerchantMatchupItem(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.matchupItems = list.ToArray();
					break;
				}
				case 8: {
					var list = new List<ProtoComplexMerchantMatchupLevel>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoComplexMerchantMatchupLevel(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.matchupLevels = list.ToArray();
					break;
				}
				case 9: {
					var list = new List<ProtoComplexMerchantZRTItem>();
					int argIndex = reader.FieldNumber;
					do {
						var ssi = ProtoReader.StartSubItem(reader);
						list.Add(ReadProtoComplexMerchantZRTItem(reader));
						ProtoReader.EndSubItem(ssi, reader);
					} while (reader.TryReadFieldHeader(argIndex));
					obj.zrtItems = list.ToArray();
					break;
				}
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes one matchup item: item id, count and difficulty. Field 268 nests a replacement.
	/// </summary>
	private static ProtoComplexMerchantMatchupItem ReadProtoComplexMerchantMatchupItem(ProtoReader reader) {
		var obj = new ProtoComplexMerchantMatchupItem();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 268: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoComplexMerchantMatchupItem(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.item = reader.ReadString();
					break;
				case 3:
					obj.count = reader.ReadInt32();
					break;
				case 4:
					// The difficulty comes from a dedicated helper, which decides the mapping from
					// the wire value to the enum.
					obj.difficulty = ReadComplexMerchantItemDifficulty(reader);
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes one matchup level, holding three integer weights plus a float read through
	/// ReadFloat. Field 269 nests a replacement.
	/// </summary>
	private static ProtoComplexMerchantMatchupLevel ReadProtoComplexMerchantMatchupLevel(ProtoReader reader) {
		var obj = new ProtoComplexMerchantMatchupLevel();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 269: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoComplexMerchantMatchupLevel(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.level = reader.ReadInt32();
					break;
				case 3:
					obj.easyWeight = reader.ReadInt32();
					break;
				case 4:
					obj.mediumWeight = reader.ReadInt32();
					break;
				case 5:
					obj.hardWeight = reader.ReadInt32();
					break;
				case 6:
					obj.plusAmount = ReadFloat(reader);
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	/// <summary>
	/// Decodes one entry of the zrtItems list, an item id and a count. Field 270 nests a
	/// replacement entry of the same type.
	/// </summary>
	private static ProtoComplexMerchantZRTItem ReadProtoComplexMerchantZRTItem(ProtoReader reader) {
		var obj = new ProtoComplexMerchantZRTItem();
		int num;
		while ((num = reader.ReadFieldHeader()) > 0) {
			switch (num) {
				case 270: {
					var ssi = ProtoReader.StartSubItem(reader);
					obj = ReadProtoComplexMerchantZRTItem(reader);
					ProtoReader.EndSubItem(ssi, reader);
					break;
				}
				case 1:
					obj.sortKey = reader.ReadInt32();
					break;
				case 2:
					obj.item = reader.ReadString();
					break;
				case 3:
					obj.count = reader.ReadInt32();
					break;
				default:
					reader.SkipField();
					break;
			}
		}
		return obj;
	}
	#endregion
}
