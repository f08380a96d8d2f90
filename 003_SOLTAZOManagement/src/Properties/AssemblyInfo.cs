using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SOLTAZO.Tests")]
