using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Yahoo.Shared.Tests")]
