namespace SOLTAZO.Management.Command
{
    using System;

    /// <summary>
    /// Each operator is its own bit so accepted sets combine; NotSupported is zero, so
    /// HasFlag(NotSupported) holds for any value.
    /// </summary>
    [Flags]
    internal enum OperatorArgs
    {
        NotSupported = 0,
        Assignment = 1,     // =
        Add = 2,     // +
        Subtract = 4,     // -
        Multiply = 8,     // *
        Divide = 16,    // /
        EqualTo = 32,    // ==
        GreaterThan = 64,    // >
        LessThan = 128,   // <
        GreaterOrEqualTo = 256,   // >=
        LessOrEqualTo = 512,   // <=
        Between = 1024,  // use Bool.True, same as 'LessOrEqualTo', but succeeded by an opposing 'GreaterThanOrEqualTo' operator.
    } // end 'OperatorArgs' enum

} // end SOLTAZO.Management.Command
