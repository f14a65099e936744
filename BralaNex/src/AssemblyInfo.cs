using System.Runtime.CompilerServices;

// The engine tests point the remember-password store at a scratch file.
[assembly: InternalsVisibleTo("BralaNex.Tests")]
