using System.Runtime.CompilerServices;

// The tests reach the internal stream classes (chunked encoding).
[assembly: InternalsVisibleTo("Grouper.Tests")]
