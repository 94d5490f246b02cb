/*
 * Holds a process-wide ConcurrentDictionary from SignalR connection Id to user Id.
 */
using System.Collections.Concurrent;
using System.Linq;

namespace ObdaNo.Application.SignalRs.Server;

public static class UserConnectionManager
{
    private static readonly ConcurrentDictionary<string, string> UserConnections = new();

    public static void AddUserConnection(string connectionId, string userId)
    {
        UserConnections[connectionId] = userId;
    }

    public static void RemoveUserConnection(string connectionId)
    {
        UserConnections.TryRemove(connectionId, out _);
    }

    public static string? GetConnectionId(string userId)
    {
        // Scans every entry and returns the key of the first match, or null when none matches.
        return UserConnections.FirstOrDefault(c => c.Value == userId).Key;
    }

    public static int Count { get { return UserConnections.Count; } }
}
