using Sentry;

namespace ZenreZo.Client.Services;

/// <summary>
/// Writes errors to the console and to Sentry (nothing is sent while no DSN is configured).
/// </summary>
public static class SentryLogger
{
    public static string domain = "";

    public static void Error(this Exception ex, string place = "")
    {
        Console.WriteLine($"[{domain}] {place} {ex}");
        SentrySdk.CaptureException(ex, scope => scope.SetTag("domain", domain ?? ""));
    }

    public static void Error(string message)
    {
        Console.WriteLine($"[{domain}] {message}");
        SentrySdk.CaptureMessage(message, SentryLevel.Error);
    }
}
