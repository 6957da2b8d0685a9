/*
 * Ranks progress scores by weight; each member except None and Max is one power of two, from 1 up
 * to 32768.
 */
using System;
namespace Life.Controller
{
    [Serializable]
    public enum ProgressScoreWeight
    {
        None = 0,
        BelowLow = (1 << 0),
        Low = 1 << 3,
        BelowNormal = 1 << 6,
        Normal = 1 << 9,
        High = 1 << 13,
        Immediate = 1 << 14,
        Forced = 1 << 15,
        /// <summary>
        /// Max is Forced with the lowest bit also set: 32768 | 1 = 32769, above every other member.
        /// </summary>
        Max = 1 << 15 | 1 << 0,
    }
}
