namespace SOLRANEX.Tests.App { }
