/*
 * Pooled, reusable results that pair a float weight with one payload: an int, a float, a vector, a
 * player, or pass data. The payload fields share storage, so getters must match the factory that
 * filled the result. A static array of 512 preallocated objects is split in two. Slots 0–127 are
 * handed out by GetPermanent. Slots 128–511 are handed out in rotation by the GetNew* factories
 * and the implicit float conversion. Every factory indexes the array directly, so
 * CreateWeightResultsCache must run first.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
/** A simple WeightRequestSystem.
*/
public class WeightResult
{
    /// <summary>
    /// Copies every field, including the player reference, into this pooled object.
    /// </summary>
    public void Copy(WeightResult result)
    {
        this.weightValue = result.weightValue;
        this.vectorValue = result.vectorValue;
        this.playerValue = result.playerValue;
        this.intValue0 = result.intValue0;
        this.intValue1 = result.intValue1;
        this.boolValue = result.boolValue;
    }

    public float Weight
    {
        get { return this.weightValue; }
        set { this.weightValue = value; }
    }

    public bool GetBool()
    {
        return this.boolValue;
    }

    public int GetInt()
    {
        return this.intValue0;
    }

    /// <summary>
    /// GetNewFloat stores the float in the vector's x and zeroes y and z, so it is read back from
    /// x.
    /// </summary>
    public float GetFloat()
    {
        return this.vectorValue.x;
    }

    public Vector3 GetVector()
    {
        return this.vectorValue;
    }

    public Player GetPlayer()
    {
        return this.playerValue;
    }

    /// <summary>
    /// GetNewPlayerPass stores pass type and direction as ints, so these casts undo that. GetInt
    /// reads the same slot as the pass type.
    /// </summary>
    public PassCatchLogic.PassType GetPassType()
    {
        return (PassCatchLogic.PassType)this.intValue0;
    }

    public PassCatchLogic.PassDirection GetPassDirection()
    {
        return (PassCatchLogic.PassDirection)this.intValue1;
    }

    private WeightResult()
    {
        this.weightValue = 0.0F;
        this.vectorValue = Vector3.zero;
        this.intValue0 = 0;
        this.intValue1 = 0;
        this.boolValue = false;
        this.playerValue = (Player)null;
    }

    private WeightResult(float weight)
    {
        this.weightValue = weight;
        this.vectorValue = Vector3.zero;
        this.intValue0 = 0;
        this.intValue1 = 0;
        this.boolValue = false;
        this.playerValue = (Player)null;
    }

    /// <summary>
    /// Slots below PermanentCacheSize are permanent; slots from there up to CacheSize rotate.
    /// </summary>
    private const int PermanentCacheSize = 128;
    private const int CacheSize = 512;

    private float weightValue;
    private Vector3 vectorValue;
    private int intValue0;
    private int intValue1;
    private bool boolValue;

    public Player playerValue;

    private static int permanentCacheEntry;
    /// <summary>
    /// Starting at 128 keeps the rotating pool out of the permanent slots.
    /// </summary>
    private static int cacheEntry = PermanentCacheSize;
    private static WeightResult[] weightResultCache = null;


    public static bool CacheExists()
    {
        return (weightResultCache != null);
    }

    /// <summary>
    /// Does nothing if the cache already exists, so repeat calls keep the existing objects.
    /// </summary>
    public static void CreateWeightResultsCache()
    {
        if (weightResultCache != null)
        {
            return;
        }

        weightResultCache = new WeightResult[CacheSize];

        for (int i = 0; i < weightResultCache.Length; ++i)
        {
            weightResultCache[i] = new WeightResult(0);
        }
    }

    /// <summary>
    /// Drops the player references and the whole array. The factories cannot be used again until
    /// the cache is recreated.
    /// </summary>
    public static void ClearWeightResultsCache()
    {
        if (weightResultCache != null)
        {
            for (var i=0; i < weightResultCache.Length; i++)
            {
                weightResultCache[i].playerValue = null;
                weightResultCache[i] = null;
            }
            weightResultCache = null;
        }
        cacheEntry = PermanentCacheSize;
        permanentCacheEntry = 0;
    }

    /// <summary>
    /// Keeps the pooled objects but clears their player references and rewinds both counters to
    /// their starting slots.
    /// </summary>
    public static void ClearWeightResultsReferences()
    {
        if (weightResultCache != null)
        {
            for (var i=0; i < weightResultCache.Length; i++)
            {
                weightResultCache[i].playerValue = null;
            }
        }
        cacheEntry = PermanentCacheSize;
        permanentCacheEntry = 0;
    }

    public static void ResetCache()
    {
        cacheEntry = PermanentCacheSize;
    }

    /// <summary>
    /// Wraps from the end back to the first rotating slot: 511 → 512 ≥ 512 → 128. A transient
    /// result is reused after 384 more requests.
    /// </summary>
    private static void IterateCache()
    {
        ++cacheEntry;

        if (cacheEntry >= weightResultCache.Length)
        {
            cacheEntry = PermanentCacheSize;
        }
    }

    /// <summary>
    /// Only weight, player and intValue0 are set. The vector, intValue1 and bool keep whatever the
    /// recycled slot last held.
    /// </summary>
    public static WeightResult GetNewInt(float weight, int value)
    {
        WeightResult wr = weightResultCache[cacheEntry];
        IterateCache();

        wr.Weight = weight;
        wr.playerValue = null;
        wr.intValue0 = value;

        return wr;
    }

    public static WeightResult GetNewFloat(float weight, float value)
    {
        WeightResult wr = weightResultCache[cacheEntry];
        IterateCache();

        wr.Weight = weight;
        wr.playerValue = null;
        wr.vectorValue.x = value;
        wr.vectorValue.y = 0;
        wr.vectorValue.z = 0;

        return wr;
    }

    public static WeightResult GetNewVector(float weight, Vector3 value)
    {
        WeightResult wr = weightResultCache[cacheEntry];
        IterateCache();

        wr.Weight = weight;
        wr.playerValue = null;
        wr.vectorValue = value;

        return wr;
    }

    /// <summary>
    /// Only weight and player are written; the other payload fields stay as the recycled slot left
    /// them.
    /// </summary>
    public static WeightResult GetNewPlayer(float weight, Player player)
    {
        WeightResult wr = weightResultCache[cacheEntry];
        IterateCache();

        wr.Weight = weight;
        wr.playerValue = player;

        return wr;
    }

    public static WeightResult GetNewPlayerPass(float weight, Player player,
                                                PassCatchLogic.PassType value0,
                                                PassCatchLogic.PassDirection value1,
                                                bool value2 = false)
    {
        WeightResult wr = weightResultCache[cacheEntry];
        IterateCache();

        wr.Weight = weight;
        wr.playerValue = player;

        wr.intValue0 = (int)value0;
        wr.intValue1 = (int)value1;
        wr.boolValue = value2;

        return wr;
    }

    /** Get a permanent entry to the cache.  Uses the designated
     *  permanent area of the cache.  The values will be good until the
     *  ClearWeightResultsCache method is called.  This only clears the player
     *  reference.
     */
    public static WeightResult GetPermanent()
    {
        // The permanent index wraps from 127 back to 0, so the 129th call hands out the first
        // permanent object again.
        WeightResult wr = weightResultCache[permanentCacheEntry];
        ++permanentCacheEntry;

        if (permanentCacheEntry >= PermanentCacheSize)
        {
            permanentCacheEntry = 0;
        }

        wr.playerValue = null;

        return wr;
    }

    /** An implicit cast for using floats as a weight request.
    */
    public static implicit operator WeightResult(float weight)
    {
        // Lets a plain float be returned as a result: it takes the next rotating slot, sets its
        // weight and clears its player.
        WeightResult wr = weightResultCache[cacheEntry];
        IterateCache();

        wr.Weight = weight;
        wr.playerValue = null;

        return wr;
    }
}
}
