using UnityEngine;
using UnityEngine.UI;

public class Xorshift
{
    uint x;
    uint y;
    uint z;
    uint w;

    public Xorshift()
    {
    }
    
    public Xorshift(ulong seed)
    {
        SetSeed(seed);
    }
    
    /// <summary>
    /// The high half of the seed goes into y and the low half into z; the same seed always gives
    /// the same sequence, so both players can share one.
    /// </summary>
    public void SetSeed(ulong seed)
    {
       x = 0x306A5A23u;
       y = (uint)((seed >> 32) & 0xFFFFFFFF);
       z = (uint)((seed >>  0) & 0xFFFFFFFF);
       w = x ^ z;
    }
    
    public uint Rand()
    {
       uint t = x ^ (x << 11);
       x = y;      
       y = z;      
       z = w;      
       w = w ^ (w >> 19) ^ (t ^ (t >> 8));
       return w;
    }
    
    /// <summary>
    /// n must be positive. Negative values are made positive before the modulo, in a long so that
    /// int.MinValue does too, so the result is never below zero.
    /// </summary>
    public int Rand(int n)
    {
        long ret = (int)Rand();
        if (ret < 0)
        {
            ret = -ret;
        }
        return (int)(ret % n);
    }
}
