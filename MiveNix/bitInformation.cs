/*
 * Pairs a bit position with a bit mask in two public integers.
 */
using System;

namespace MiveNix
{
    public class bitInformation
    {
        public Int32 bitPosition;
        public Int32 bitMask;
    }
}
