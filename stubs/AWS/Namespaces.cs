// Stand-in for AWS SDK namespaces that the files import but take no type from (Amazon.Runtime.Internal,
// .SharedInterfaces, .CredentialManagement, Amazon.CognitoIdentity.Model, Amazon.S3.Transfer, Amazon.S3.IO,
// Amazon.Util). A namespace without a type does not reach the game's assembly, so each holds one internal
// marker that keeps `using X;` compiling and supplies nothing.
namespace Amazon.Runtime.Internal { internal static class NamespaceMarker { } }
namespace Amazon.Runtime.SharedInterfaces { internal static class NamespaceMarker { } }
namespace Amazon.Runtime.CredentialManagement { internal static class NamespaceMarker { } }
namespace Amazon.CognitoIdentity.Model { internal static class NamespaceMarker { } }
namespace Amazon.S3.Transfer { internal static class NamespaceMarker { } }
namespace Amazon.S3.IO { internal static class NamespaceMarker { } }
namespace Amazon.Util { internal static class NamespaceMarker { } }
