/*
 * Lists value kinds, ending with Hex, Binary and a NaN member.
 */
using System;

namespace Files
{
    public enum Variable { Double, Float, Char, Boolean, String, Int, Byte, Long, Hex, Binary, NaN }
}
