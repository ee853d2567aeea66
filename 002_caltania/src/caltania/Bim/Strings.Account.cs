namespace Resources { internal static partial class Strings {
    public const string IdsCaltaniaGateway_SessionExpiredMessage = AuthRetry.AuthRetryHandler.ExpiredAuthPath;
} }
