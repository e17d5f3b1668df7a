/*
 * A Park–Miller style generator: each step multiplies the state by 16807 modulo 2^31−1. nextFloat
 * and nextDouble divide the state by 2^31−1, giving values in [0, 1), and the same seed and offset
 * always replay the same sequence.
 */
using UnityEngine;
using System;


public class SeededRandom
{
    private const uint A = 16807;
    private const uint MAX_INT = 2147483647;

    private uint _seed;

    public SeededRandom(uint seed = 0x1, int offset = 0)
    {
        this.seed(seed, offset);
    }

    public void seed(uint value, int offset = 0)
    {
        _seed = (uint)(value + offset);

        // A zero state would stay zero forever, so it is replaced by 1.
        if (_seed == 0) _seed = 0x1;
    }

    public uint nextInt()
    {
        return gen();
    }

    public double nextDouble()
    {
        return gen() / (double)MAX_INT;
    }

    public float nextFloat()
    {
        return gen() / (float)MAX_INT;
    }

    public uint nextIntRange(double min, double max)
    {
        // Widening by 0.4999 before rounding gives each end integer nearly a full unit of range;
        // for example, 1–3 becomes 0.5001–3.4999.
        min -= 0.4999;
        max += 0.4999;
        return (uint)Math.Round(min + ((max - min) * nextDouble()));
    }

    public double nextDoubleRange(double min, double max)
    {
        return min + (max - min) * nextDouble();
    }

    public float nextFloatRange(float min, float max)
    {
        return min + (max - min) * nextFloat();
    }

    private uint gen()
    {
        return _seed = (uint)(((ulong)_seed * A) % MAX_INT);
    }

} // class seededrandom
