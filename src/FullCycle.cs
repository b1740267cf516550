/*
 * Yields a sequence of integers in [0, n) by adding a fixed step to a running value modulo n. The
 * step is a prime in (n/3, n) that does not divide n, so it is coprime to n and the walk visits
 * every residue before repeating. The seed picks both the step and the start. Candidate primes are
 * cached per n in a shared static dictionary. The first read advances useCount steps before
 * returning anything.
 */
using System;
using System.Collections.Generic;


public class FullCycle
{
    private static SODictionary<List<int>> primeCache = new SODictionary<List<int>>();

    private int n;
    private int prime;
    private int curr;
    private int useCount;

    public FullCycle(int seed, int n, int useCount)
    {
        this.n = n;
        this.useCount = useCount;
        // Example: n = 10 searches 4..9, where 5 divides 10, so only 7 remains; seed 3 then gives
        // step 7 and start 3.
        List<int> primes = GetPrimes(n);
        prime = primes[seed % primes.Count];
        curr = seed % n;
    }

    private static List<int> GetPrimes(int n)
    {
        string key = n.ToString();
        if (primeCache.ContainsKey(key))
        {
            return primeCache[key];
        }
        List<int> primes = new List<int>(1);
        for (int i=(n/3)+1; i<n; i++)
        {
            if (IsPrime(i) && (n % i) != 0)
            {
                primes.Add(i);
            }
        }
        
        // If no prime in the range avoids dividing n, there is no valid step, so construction
        // fails.
        if (primes.Count == 0)
        {
            throw new Exception("Bad prime in FullCycle");
        }
        primeCache[key] = primes;
        return primes;
    }

    private static bool IsPrime(int n)
    {
        int max_n = (int)(Math.Sqrt(n)+1);
        for (int i=2; i<max_n; i++)
        {
            if ((n % i) == 0)
            {
                return false;
            }
        }
        return true;
    }


    public int NextInt()
    {
        curr = PeekInt();
        return curr;
    }


    public int PeekInt()
    {
        // Pending skips are consumed on the first peek as well, so a peek can still change curr
        // once.
        while (useCount > 0)
        {
            curr = ModuloOfSum(curr, prime, n);
            useCount -= 1;
        }
    
        return ModuloOfSum(curr, prime, n);
    }

    private static int ModuloOfSum(int a, int b, int m)
    {
        // Reducing both operands first keeps the sum below 2m.
        int am = a % m;
        int bm = b % m;
        return (am + bm) % m;
    }
}
