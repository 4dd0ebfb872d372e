using System.Runtime.CompilerServices;

// The tests set AApiService.AuthToken as the user service does on login.
[assembly: InternalsVisibleTo("SOLRANEX.Tests")]
