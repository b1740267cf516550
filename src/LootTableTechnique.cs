using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// A DeckOfCards emulates a deck of cards for drawing random events from
// against a probability.  If you have pulled 5 spades from a deck why would
// you pull another?  This routine shuffles a deck with a known number of cards
// and you can pull cards without replacement.  For example, a deck with 4
// cards, then NextInt() calls would cycle through them in a random order, but
// before it that value is removed from the deck(it cannot be drawn again.)
// Once the deck is empty the deck is reshuffled.  This is an inefficient way
// to do probability based distributions, but is useful for debugging - since
// you can guarantee that a 50% event will happen at least occasionally.

public class DeckOfCards : ILootAlgorithm
{
    private int numCards;

    // The number of remaining cards
    private int cardCount;

    // The index of the single "random" result we are going to draw on this
    // deck.
    private int cardIndex;

    // The result of the nextInt call
    private int rnNext;

    // The minimum number of cards that need to be drawn off the deck before
    // reshuffling.
    // FYI, this number can't be larger than cards - 1 at any point.
    private int minDraw;

    // Consider the event that we know will return 1/2 of the time
    // on its own(and the user pulls the arm 100 times.) When using
    // a full deck, the event will return TRUE EXACTLY 50 times.
    // on the other hand, if we are NOT a full deck of cards the
    // event will return TRUE SOMEWHERE BETWEEN 0 - 100 times! ie:
    // (cards = 2, useFullDeck = false)
    // A A (draw 'my' card a)
    // A B (draw 'my' card a)
    // B B (draw 'my' card b)
    // B A (draw 'my' card b)
    // MORE EXTREME EXAMPLE:
    // (cards = 2, useFullDeck = false)
    // A A A A A
    // (I got card a 5x's then probably now I will never hit it?!?!?!
    // Note: For a 2 card optimized "DropSomething" use:
    // deckOfCards algorithm(2, useFullDeck: true, minDraw: 1)
    private bool useFullDeck;

    public DeckOfCards(int cards, bool fulldeck = false, int mindraw = 0)
    {
        // Cards must be greater than mindraw. Otherwise rand.Next in Shuffle gets a min above its
        // max and throws.
        numCards = cards;
        useFullDeck = fulldeck;
        minDraw = mindraw;
        Shuffle();
    }

    // Shared source of randomness for all decks.
    private static System.Random rand = new System.Random();

    // Accessor for the numCards (since it never changes, creation-time only.)
    public int NumCards
    {
        get { return numCards; }
    }

    // When we finish shuffling, create a new target and new "next" value.
    private void Shuffle()
    {
        cardCount = numCards; // The number of cards
        // The upper bound of Random.Next is exclusive, so the target card lies in [minDraw,
        // numCards). Because of this, a draw forced to 0 during the minDraw window cannot match it
        // whenever minDraw is positive.
        cardIndex = rand.Next(minDraw, cardCount);  // The card we are trying to draw.
        rnNext = Draw();
    }

    /// <summary>
    /// Until minDraw cards have left the deck, the draw is forced to 0. For example, with 4 cards
    /// and minDraw 1, the draw is 0 at 4 cards and falls in 0..2 once 3 cards remain.
    /// </summary>
    private int Draw()
    {
        // Draw a card once the minimum number of cards has been drawn.
        if (cardCount <= (numCards - minDraw))
        {
            return rand.Next(cardCount);
        }

        return 0;
    }

    // Return a random number, either 0 or 1;
    public int NextInt()
    {
        int ret = 1;

        // Drawing the target card is reported as 0. Setting cardIndex to -1 keeps it from matching
        // again before the next reshuffle.
        if (rnNext == cardIndex)
        {
            // Do not pull this card again (even though we should shuffle)
            ret = 0;
            cardIndex = -1;

            // Drew a card, so downsize the deck.
            cardCount--;
            // Without a full deck, a hit empties the deck at once, so the next call starts on a
            // fresh shuffle.
            if (!useFullDeck)
            {
                // Emulate a deck without a full set of cards.
                cardCount = 0;
            }
        }
        else
        {
            // Removing a card below the target shifts the target's position down by one in the
            // smaller deck.
            if (rnNext < cardIndex)
            { // If the difference between these numbers is too large...
                //	... all future calls are 1 less than the cardIndex.
                cardIndex--;
            }

            // Dropping card # rnNext makes the deck smaller...
            cardCount--;
            rnNext = Draw();
        }

        // Shuffle the cards if we out of cards.
        if (cardCount == 0)
        {
            Shuffle();
        }

        return ret;
    }

    // Return what nextInt will return WITHOUT shuffling, etc.
    public int PeekInt()
    {
        // This uses the same test as NextInt but changes no state, so repeated peeks agree.
        return (rnNext == cardIndex) ? 0 : 1;
    }

    // Return a random number, either 0 or 1
    public float NextFloat()
    {
        return NextInt();
    }

    // Return what nextFloat will return WITHOUT shuffling, etc.
    public float PeekFloat()
    {
        return PeekInt();
    }

    // Returns the probability of the target card being drawn next.
    // In this case, it is 1/(number of cards in the deck)
    public float Probability()
    {
        // The probability is 0 inside the minimum-draw window or once the target is gone.
        // Otherwise it is one over the remaining cards; for example, 4 cards give 0.25.
        if ((cardCount > (numCards - minDraw)) || (cardIndex < 0))
        {
            return 0;
        }

        return 1f / cardCount;
    }

    // Call it when you have a "hit" (or roll a number once.)
    public void Hit()
    {
        // A full deck removes the target card and keeps drawing what remains. It reshuffles only
        // when no cards are left.
        if (useFullDeck)
        {
            // Deplete the deck.
            // Note, if we never want to pull this card again, don't pull it
            // this time either.
            cardCount--;
            cardIndex = -1;

            if (cardCount > 0)
            {
                return;
            }
        }

        // Shuffle the cards if we out of cards.
        // Or we are forced to shuffle, because we depleted the deck.
        Shuffle();
    }

    // Call it when you have a "miss" (or roll a number repeatedly.)
    public void Miss()
    {
        // 1 If we reach the end of the minimum draw, we need to reshuffle.
        if ((cardIndex < 0) && (cardCount <= 1))
        {
            // Shuffle the cards if we out of cards.
            Shuffle();
            return;
        }

        // (2) We are still inside the window for drawing the target card, so
        // continue on, arming it.
        if (cardCount > 1)
        {
            cardCount--;
            rnNext = Draw();
            // The target index is clamped so it stays inside the smaller deck.
            if (cardIndex >= cardCount)
            {
                cardIndex = cardCount - 1;
            }
        }
    }

    public bool RequiresUseCount { get { return false; } }

    // Save/restore state to disk.
    public string BlobString
    {
        get
        {
            // If we are a new deck, no need to save a blob...
            if (cardCount == numCards)
            {
                return null;
            }

            // Pack two 0 - 65535 numbers into one int; a cardIndex of -1 keeps to its 16 bits.
            int ret = (cardCount << 16) | (cardIndex & 0xFFFF);
            return ret.Obfuscate();
        }
        set
        {
            int ret = value.UnobfuscateInt();
            int index = (short)(ret & 0xFFFF);
            int count = (ret >> 16) & 0xFFFF;
            // A cardIndex of -1 (the target already drawn) is kept; other values outside
            // [0, numCards) are treated as corrupt, and the current state is kept.
            if (index >= numCards || index < -1 || count >= numCards || count < 0)
            {
                // Corrupt data, keep the current state.
            }
            else
            {
                // De-serialize our state
                cardIndex = index;
                cardCount = count;
                // The next draw is not saved; it is drawn again on restore, so the first outcome
                // after loading is freshly random.
                rnNext = Draw();
            }
        }
    }
}

public abstract class LootTableTechnique
{
    protected ProtoLootTableTechnique protoData;

    protected static readonly ZLogger.Logger log = new ZLogger.Logger(typeof(LootTableTechnique));

    public static LootTableTechnique Default {
        get { return defaultTechnique; }
        // The setter is empty, so assigning to Default has no effect.
        private set { }
    }
    private static DefaultLootTableTechnique defaultTechnique = new DefaultLootTableTechnique();

    public LootTableTechnique() {
        protoData = null;
    }

    public LootTableTechnique(ProtoLootTableTechnique pltt) {
        protoData = pltt;
    }

    /// <summary>
    /// A null prototype, or an unknown technique type, falls back to the one shared default
    /// instance. That instance keeps no per-table state and looks each table up by name on every
    /// call.
    /// </summary>
    public static LootTableTechnique Create(ProtoLootTableTechnique pltt) {
        if (pltt == null) {
            return defaultTechnique;
        }

        switch (pltt.techniqueType) {
        case LootTechniqueType.Default:
            log.Trace("Creating: " + pltt.techniqueType);
            return defaultTechnique;
        case LootTechniqueType.Standard:
            log.Trace("Creating: " + pltt.techniqueType);
            return new StandardLootTableTechnique(pltt);
        case LootTechniqueType.DropN:
            log.Trace("Creating: " + pltt.techniqueType);
            return new DropNLootTableTechnique(pltt);
        case LootTechniqueType.CollectionHatch:
            log.Trace("Creating: " + pltt.techniqueType);
            return new CollectionHatchLootTableTechnique(pltt);
        case LootTechniqueType.RandomTable:
            log.Trace("Creating: " + pltt.techniqueType);
            return new RandomTableLootTableTechnique(pltt);
        default:
            Debug.LogError("NOT SUPPORTED YET");
            return defaultTechnique;
        }
    }

    public ProtoLootTableTechnique ProtoData {
        get { return protoData; }
    }

    public abstract Dictionary<string, int> PeekDoobers(string lootTableName, ILootParameters lparams = null); // Parse doobers but don't advance probabilities
    public abstract Dictionary<string, int> RollDoobers(string lootTableName, ILootParameters lparams = null); // Parse doobers and advance probabilities

    public abstract Dictionary<string, int> GetPotentialRewards(string lootTableName, ILootParameters lparams = null);
    public abstract Dictionary<string, int> GetFixedLoot(string lootTableName);

    public abstract float GetDropRate(string lootTableName, string itemName, ILootParameters lparams = null);

    public abstract ILootAlgorithm GetAlgorithm(string lootTableName, string itemName);

    public abstract void Hit(string lootTableName, ILootParameters lparams = null);
    public abstract void Miss(string lootTableName, ILootParameters lparams = null);

    public virtual IEnumerable<string> Tables
    {
        get { yield break; }
    }

    public virtual IEnumerable<LootTableTechnique> Techniques
    {
        get { yield break; }
    }

    public virtual Dictionary<string, object> GetBlobDataToSave() {
        return null;
    }

    public virtual void RestoreFromBlobData(Dictionary<string, object> data) {

    }
}

internal class DefaultLootTableTechnique : LootTableTechnique
{
    public DefaultLootTableTechnique()
        : base(null) {
    }

    public override Dictionary<string, int> PeekDoobers(string lootTableName, ILootParameters lparams = null) {
        var retval = new Dictionary<string, int>();

        LootTable lt = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(lootTableName);
        if (lt == null) {
            return retval;
        }

        // Peek reads the queued roll without consuming it, whereas Dequeue consumes it. Amounts of
        // 0 or less are dropped, and AddWith merges repeated items.
        foreach (ProtoFixedLootInfo lootData in lt.PeekRandomRoll(lparams)) {
            int amt = lootData.GetAmount();
            if (amt > 0) {
                retval.AddWith(lootData.item, amt);
            }
        }

        return retval;
    }

    public override Dictionary<string, int> RollDoobers(string lootTableName, ILootParameters lparams = null) {
        var retval = new Dictionary<string, int>();

        LootTable lt = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(lootTableName);
        if (lt == null) {
            return retval;
        }

        foreach (ProtoFixedLootInfo lootData in lt.DequeueRandomRoll(lparams)) {
            int amt = lootData.GetAmount();
            if (amt > 0) {
                retval.AddWith(lootData.item, amt);
            }
        }

        return retval;
    }

    public override Dictionary<string, int> GetPotentialRewards(string lootTableName, ILootParameters lparams = null) {
        LootTable lt = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(lootTableName);
        if (lt == null) {
            return new Dictionary<string, int>();
        }

        return lt.GetPotentialRewards(lparams);
    }

    public override Dictionary<string, int> GetFixedLoot(string lootTableName) {
        LootTable lt = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(lootTableName);
        if (lt == null) {
            return new Dictionary<string, int>();
        }

        return lt.GetFixedLoot();
    }

    public override float GetDropRate(string lootTableName, string itemName, ILootParameters lparams = null) {
        LootTable lt = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(lootTableName);
        if (lt == null) {
            return 0;
        }

        return lt.GetDropRate(itemName, lparams);
    }

    public override ILootAlgorithm GetAlgorithm(string lootTableName, string itemName) {
        LootTable lt = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(lootTableName);
        if (lt == null) {
            return null;
        }

        return lt.GetAlgorithm(itemName);
    }

    public override void Hit(string lootTableName, ILootParameters lparams = null) {
        LootTable lt = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(lootTableName);
        if (lt != null) {
            lt.Hit(lparams);
        }
    }

    public override void Miss(string lootTableName, ILootParameters lparams = null) {
        LootTable lt = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(lootTableName);
        if (lt != null) {
            lt.Miss(lparams);
        }
    }
}

public abstract class GenericMultiTableTechnique : LootTableTechnique
{
    public GenericMultiTableTechnique(ProtoLootTableTechnique pltt) : base(pltt) { }

    public override IEnumerable<LootTableTechnique> Techniques
    {
        get
        {
            LootTableManager manager = SVSingletonBehaviour<LootTableManager>.Instance;

            // Tables without a registered technique are skipped silently.
            foreach (string table in Tables) {
                LootTableTechnique ltt = manager.GetTechnique(table);
                if (ltt != null) {
                    yield return ltt;
                }
            }

            yield break;
        }
    }

    public override Dictionary<string, int> PeekDoobers(string lootTableName, ILootParameters lparams = null) {
        LootTableManager manager = SVSingletonBehaviour<LootTableManager>.Instance;
        var result = new Dictionary<string, int>();
        foreach (string table in Tables) {
            LootTableTechnique ltt = manager.GetTechnique(table);
            if (ltt != null) {
                Dictionary<string, int> doobers = ltt.PeekDoobers(table, lparams);
                foreach (var iter in doobers) {
                    result.AddWith(iter.Key, iter.Value);
                }
            }
        }
        return result;
    }

    public override Dictionary<string, int> RollDoobers(string lootTableName, ILootParameters lparams = null) {
        LootTableManager manager = SVSingletonBehaviour<LootTableManager>.Instance;
        var result = new Dictionary<string, int>();
        foreach (string table in Tables) {
            LootTableTechnique ltt = manager.GetTechnique(table);
            if (ltt != null) {
                Dictionary<string, int> doobers = ltt.RollDoobers(table, lparams);
                foreach (var iter in doobers) {
                    result.AddWith(iter.Key, iter.Value);
                }
            }
        }
        return result;
    }

    public override Dictionary<string, int> GetPotentialRewards(string lootTableName, ILootParameters lparams = null) {
        LootTableManager manager = SVSingletonBehaviour<LootTableManager>.Instance;
        var result = new Dictionary<string, int>();
        foreach (string table in Tables) {
            Dictionary<string, int> rewards = manager.GetPotentialRewards(table, lparams);
            foreach (var iter in rewards) {
                result.AddWith(iter.Key, iter.Value);
            }
        }
        return result;
    }

    public override Dictionary<string, int> GetFixedLoot(string lootTableName) {
        LootTableManager manager = SVSingletonBehaviour<LootTableManager>.Instance;
        var result = new Dictionary<string, int>();
        foreach (string table in Tables) {
            Dictionary<string, int> rewards = manager.GetFixedLoot(table);
            foreach (var iter in rewards) {
                result.AddWith(iter.Key, iter.Value);
            }
        }
        return result;
    }

    public override float GetDropRate(string lootTableName, string itemName, ILootParameters lparams = null) {
        var manager = SVSingletonBehaviour<LootTableManager>.Instance;
        // We need to account for the case where we have a bunch of drop techniques
        // e.g.we have a 1 % drop table with lt_X 100 % what is our drop rate?
        var result = 0f;
        var resulttables = 0f;
        foreach (string table in Tables) {
            var rate = manager.GetDropRate(table, itemName, lparams);
            if (rate == 0f) {
                continue;
            }
            result += rate;
            resulttables++;
        }
        // Zero-rate tables are left out, and the other rates are averaged. For example, tables at
        // 1% and 100% give 50.5%, while a single 1% table stays at 1%.
        result = resulttables > 1 ? result / resulttables : result;
        return result;
    }

    public override ILootAlgorithm GetAlgorithm(string lootTableName, string itemName) {
        // Often, there isn't an algorithm...So we should return as fast as possible.
        var manager = SVSingletonBehaviour<LootTableManager>.Instance;
        // Tables are searched in order, and the first algorithm found wins. Reordering the tables
        // can change which algorithm is used.
        foreach (string table in Tables) {
            ILootAlgorithm ltt = manager.GetAlgorithm(table, itemName);
            if (ltt != null) {
                return ltt;
            }
        }
        return null;
    }

    public override void Hit(string lootTableName, ILootParameters lparams = null) {
        LootTableManager manager = SVSingletonBehaviour<LootTableManager>.Instance;

        foreach (string table in Tables) {
            LootTableTechnique ltt = manager.GetTechnique(table);
            if (ltt != null) {
                ltt.Hit(table, lparams);
            }
        }
    }

    public override void Miss(string lootTableName, ILootParameters lparams = null) {
        LootTableManager manager = SVSingletonBehaviour<LootTableManager>.Instance;

        foreach (string table in Tables) {
            LootTableTechnique ltt = manager.GetTechnique(table);
            if (ltt != null) {
                ltt.Miss(table, lparams);
            }
        }
    }
}

/// <summary>
/// StandardLootTableTechnique represents multiple LootTables to use, all of which are rerolled at the same time.
/// i.e. If all tables are 100% drop rate, same results as DefaultLootTableTechnique (just less efficient. It'll reroll all the tables again because it doesn't know it can use the same results more than once.)
/// If it's a DTO which has 2 100% and 1 40%, we'll get back up to 4 lootTables worth of doobers.
/// </summary>
internal class StandardLootTableTechnique : GenericMultiTableTechnique
{
    public StandardLootTableTechnique(ProtoLootTableTechnique pltt) : base(pltt) {}

    public override IEnumerable<string> Tables
    {
        get
        {
            // Technique data of any other type yields no tables, so every aggregate result is
            // empty and every drop rate is 0.
            ProtoLootStandardTechniqueData td = protoData.techniqueData as ProtoLootStandardTechniqueData;
            if (td == null) yield break;

            foreach (string table in td.lootTables) {
                yield return table;
            }
        }
    }
}

/// <summary>
/// DropNLootTableTechnique represents multiple lootTables to use and return a semi-random number of them.
/// 
/// i.e.DropNLootTableTechnique(pltt, 1) for 2 50% drop rate tables is the same as if it was 1 100% item we wanted to roll on.
/// If we do DropNLootTableTechnique(pltt, 1) for 4 25% tables, 25% chance each will be returned.
/// 
/// </summary>
internal class DropNLootTableTechnique : GenericMultiTableTechnique
{
    // We should initially be random.
    private PseudoRandom rngSeeder;

    public DropNLootTableTechnique(ProtoLootTableTechnique pltt) : base(pltt) {}

    public override IEnumerable<string> Tables
    {
        get
        {
            ProtoLootDropNTechniqueData td = protoData.techniqueData as ProtoLootDropNTechniqueData;
            if (td == null) yield break;

            foreach (string table in td.lootTables) {
                yield return table;
            }
        }
    }

    private Dictionary<string, int> GetPotentialDoobers(string lootTableName, ILootParameters lparams) {
        // Ignore UI.  All UI things have a 0% drop chance...
        if (lparams == null) {
            lparams = new LootParameters(null);
        }

        // IsUI is forced off only for this lookup and then restored, because UI parameters give
        // every item a 0% chance. The caller's lparams object is changed for the length of the
        // call.
        bool isUI = lparams.IsUI;
        lparams.IsUI = false;

        Dictionary<string, int> retval = GetPotentialRewards(lootTableName, lparams);

        lparams.IsUI = isUI;

        return retval;
    }

    private Dictionary<string, int> GetDoobers(string lootTableName, ILootParameters lparams, bool advance) {
        var retval = new Dictionary<string, int>();

        ProtoLootDropNTechniqueData td = protoData.techniqueData as ProtoLootDropNTechniqueData;
        if (td == null) {
            return retval;
        }

        // The seeder is created lazily on first use, so a technique that was never rolled has no
        // seed to save.
        if (rngSeeder == null) {
            rngSeeder = new PseudoRandom();
        }

        // To keep sync, don't advance lootSources.  e.g.
        // Doing PeekDoobers + RollDoobers should get the same thing, and doing
        // multiple Peeks is just as valid a check
        var startSeed = rngSeeder.PeekInt();
        var localRng = new System.Random(startSeed);

        var potentialRewards = GetPotentialDoobers(lootTableName, lparams);
        var potentialTables = new Dictionary<string, float>();

        // Grab algorithms, if any, and drop rates from loot tables.
        var algs = new Dictionary<string, ILootAlgorithm>();
        foreach (var r in potentialRewards) {
            var rate = GetDropRate(lootTableName, r.Key, lparams);

            if (rate > 0) {
                ILootAlgorithm alg = GetAlgorithm(lootTableName, r.Key);
                if (alg != null) {
                    algs[r.Key] = alg;
                    float probability = alg.Probability();
                    // An algorithm's probability replaces the table's drop rate whenever it is
                    // zero or more. A DeckOfCards reports 0 inside its minimum-draw window or
                    // after its target card is drawn, and the check below then leaves that item
                    // out.
                    if (probability >= 0) {
                        rate = probability;
                    }
                }

                // Only entries with a positive final rate take part in the lottery.
                if (rate > 0) {
                    potentialTables[r.Key] = rate;
                }
            }
        }

        var tables = potentialTables.ToList();

        var totalRate = 0f;
        foreach (var table in tables) {
            totalRate += table.Value;
        }

        // pick the tables by lottery
        // A picked table is removed so it can't be picked again
        for (int j = 0, count = Math.Min(td.dropCount, tables.Count); j < count; ++j) {
            // The weight is drawn over the rates still in the list. With rates 0.25 and 0.5,
            // totalRate is 0.75; a draw of 0.6 passes 0.25, then lands under 0.75, so the second
            // table is picked.
            var randomWeight = (float)(localRng.NextDouble() * totalRate);
            var cumulativeWeight = 0f;
            for (int i = 0; i < tables.Count; ++i) {
                var table = tables[i];

                cumulativeWeight += table.Value;
                // The comparison is strict, and rounding can leave randomWeight at or above the
                // final cumulative sum. In that case no table is picked on this pass.
                if (randomWeight < cumulativeWeight) {
                    retval.AddWith(table.Key, potentialRewards[table.Key]);
                    // Subtracting the picked rate keeps totalRate equal to the sum of the
                    // remaining entries, so the next draw covers only those.
                    totalRate -= table.Value;

                    tables.RemoveAt(i);

                    break;
                }
            }
        }

        // Algorithms advance only on a real roll. Every item that has an algorithm gets exactly
        // one Hit if it was picked, or one Miss if not.
        if (advance) {
            // Advance Algorithms
            foreach (var iter in algs) {
                if (retval.ContainsKey(iter.Key)) {
                    iter.Value.Hit();
                } else {
                    iter.Value.Miss();
                }
            }

            // Update Seed
            rngSeeder.NextInt();
        }

        // Note, there still is a case where something should be dropped, but nothing will be dropped.  e.g.
        // Each value picked happens at a max drop rate and eventually you turn up nothing with algorithms advanced.
        if (retval.Count < td.dropCount) {
            Debug.LogError("DropN Technique did not drop enough items!");
        }

        return retval;
    }

    public override Dictionary<string, int> PeekDoobers(string lootTableName, ILootParameters lparams = null) {
        return GetDoobers(lootTableName, lparams, false);
    }

    public override Dictionary<string, int> RollDoobers(string lootTableName, ILootParameters lparams = null) {
        return GetDoobers(lootTableName, lparams, true);
    }

    // Save/restore state to disk. Only used for rng seeds.
    public override Dictionary<string, object> GetBlobDataToSave() {
        // Null means this technique has never rolled, so there is no seed to keep.
        if (rngSeeder == null) {
            return null;
        }

        var retval = new Dictionary<string, object>();

        // To support synchronization, we are saving our NEXT value.
        // JSON seems to restore the value back as in int, not a string.
        // We will have to obfuscate as a string..
        retval["s"] = rngSeeder.PeekInt().Obfuscate();

        return retval;
    }

    // Needs to function like GetBlobDataToSave(), only restore/deserialize.
    public override void RestoreFromBlobData(Dictionary<string, object> data) {
        string seed = data.GetOrDefault("s", string.Empty);
        // A missing or empty entry leaves the current seeder as it is.
        if (!string.IsNullOrEmpty(seed)) {
            int nextVal = seed.UnobfuscateInt();
            rngSeeder = new PseudoRandom(nextVal);
        }
    }
}

/// <summary>
/// CollectionHatchLootTableTechnique represents multiple lootTables to use and return 1 semi-random table.
/// i.e. if 2 50% tables, 50% chance of seeing reward 1 or 2.
/// This is intended to be paired with a "Collection" where you don't wish to get the same item twice.
/// Setting ILootParameters.ForbiddenItems = your inventory will disallow the same item from coming up twice.
/// *Note* you can't basically spam <Roll> <Roll> ... waiting for the fixed table to appear! :( It looks like only 1 table
/// will be opened at a time, but if you <Peek> first, you'll see that everything to be dropped... One item
/// will be exposed per <Roll>, but <Peek> will show you everything sitting in there until you actually Roll them.
/// Notice that if the order of loot tables changes, in either CH or DefaultLootTableTechnique, that'll
/// change the results of that Roll, and effectively break everything.  ):
/// </summary>
internal class CollectionHatchLootTableTechnique : GenericMultiTableTechnique
{
    public CollectionHatchLootTableTechnique(ProtoLootTableTechnique pltt) : base(pltt) {}

    public override IEnumerable<string> Tables
    {
        get
        {
            ProtoLootCollectionHatchTechniqueData td = protoData.techniqueData as ProtoLootCollectionHatchTechniqueData;
            if (td == null) yield break;

            foreach (string table in td.lootTables) {
                yield return table;
            }
        }
    }

    public override Dictionary<string, int> RollDoobers(string lootTableName, ILootParameters lparams = null) {
        LootTableManager manager = SVSingletonBehaviour<LootTableManager>.Instance;
        var results = new Dictionary<string, int>();
        foreach (string table in Tables) {
            LootTableTechnique ltt = manager.GetTechnique(table);
            if (ltt != null) {
                // If param option to not allow certain doobers is set
                if (lparams != null && lparams.ForbiddenItems != null) {
                    // See if the viable options contains a forbidden item.
                    Dictionary<string, int> viableRewards = ltt.GetPotentialRewards(table, lparams);
                    bool containsForbiddenItem = false;
                    foreach (string forbiddenItem in lparams.ForbiddenItems) {
                        if (viableRewards.ContainsKey(forbiddenItem)) {
                            containsForbiddenItem = true;
                            break;
                        }
                    }
                    if (containsForbiddenItem) {
                        continue;
                    }
                }
                // We need to pull an item every time.  It will sit there, ready to be dropped, next call to Roll.
                if (results.Count > 0) {
                    // Miss is called without lparams, so parameter-dependent state is advanced
                    // with defaults.
                    ltt.Miss(table);
                } else {
                    Dictionary<string, int> doobers = ltt.RollDoobers(table, lparams);
                    if (doobers.Count > 0) {
                        foreach (var iter in doobers) {
                            results.AddWith(iter.Key, iter.Value);
                        }
                    }
                }
            }
        }
        return results;
    }
}

/// <summary>
/// *Note* RandomTableTechnique which is used for gacha style, allow you to randomly pick one of many tables,
/// and then that's it.
/// 
/// i.e. if 2 50% tables, 50% chance of seeing reward 1 or 2.
/// 
/// This returns exactly 1 table.
/// </summary>
internal class RandomTableLootTableTechnique : GenericMultiTableTechnique
{
    // We should initially be random.
    private PseudoRandom rngSeeder;

    public RandomTableLootTableTechnique(ProtoLootTableTechnique pltt) : base(pltt) {}

    public override IEnumerable<string> Tables
    {
        get
        {
            ProtoLootRandomTableTechniqueData td = protoData.techniqueData as ProtoLootRandomTableTechniqueData;
            if (td == null) yield break;

            // Tables only peeks the seed, so every enumeration picks the same single table until
            // RollDoobers advances the seeder.
            if (rngSeeder == null) {
                rngSeeder = new PseudoRandom();
            }

            // Turn the seed into a 0-1 value and scale it by the
            // number of tables to get an array index.
            var localRng = new System.Random(rngSeeder.PeekInt());
            var tableCount = td.lootTables.Length;
            // NextDouble is below 1, so the index is below tableCount. For example, 0.7 with 3
            // tables gives 2.1, which truncates to index 2.
            var tableIndex = (int)(float)(localRng.NextDouble() * tableCount);

            yield return td.lootTables[tableIndex];
        }
    }

    public override Dictionary<string, int> RollDoobers(string lootTableName, ILootParameters lparams = null) {
        // Get the correct roll.
        var retval = base.RollDoobers(lootTableName, lparams);

        // Change the seed so we get different values.
        // Note that we are choosing to advance even if we are in a live preview-esque
        // scenario.
        rngSeeder.NextInt();

        return retval;
    }

    // Save/restore state to disk. (Only used for seeding)
    public override Dictionary<string, object> GetBlobDataToSave() {
        if (rngSeeder == null) {
            return null;
        }

        var retval = new Dictionary<string, object>();

        // To support synchronization, we are saving our NEXT value.
        // JSON seems to restore the value back as in int, not a string.
        // We will have to obfuscate as a string..
        retval["s"] = rngSeeder.PeekInt().Obfuscate();

        return retval;
    }

    // Needs to function like GetBlobDataToSave(), only restore/deserialize.
    public override void RestoreFromBlobData(Dictionary<string, object> data) {
        // A missing or empty entry leaves the current seeder as it is.
        string seed = data.GetOrDefault("s", string.Empty);
        if (!string.IsNullOrEmpty(seed)) {
            var nextVal = seed.UnobfuscateInt();
            rngSeeder = new PseudoRandom(nextVal);
        }
    }
}
