namespace SOLTAZO.Management.Command
{
    using System;

    /// <summary>
    /// Each member is a distinct bit so a command can accept several types at once; Number below
    /// equals 4|8|32|64 = 108.
    /// </summary>
    [Flags]
    internal enum ArgType
    {
        /// <summary>
        /// Starts at 1, not 0, so default(ArgType) matches no member.
        /// </summary>
        Empty = 1,
        Bool = 2,   // 'true' or 'false'
        Int = 4,   // an integer surrounded by quotes, e.g. '4'
        Int64 = 8,   // an integer surrounded by quotes, e.g. '4'
        IntRange = 16,   // a range of integers surrounded by quotes, e.g. '40 - 50', or '1, 4, 6, 40 - 50'
        Double = 32,   // a float or double type, e.g. '2.3333'
        Percent = 64,   // a double type between 0.0 and 100 that is either preceded or succeeded by the % symbol
        Character = 128,
        Operator = 256,
        TextLiteral = 512,  // 1+ characters between two quotes "", NOTE: In commands that handle a Text Expression as an argument, it should be the last argument (because it may contain commas).
        Variable = 1024,  // any Tree/Stand column name.

        // Supported grouping of argument types
        Number = Int | Int64 | Double | Percent
    }
} // end SOLTAZO.Management.Command
