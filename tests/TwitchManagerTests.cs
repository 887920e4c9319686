/*
 * Runs TwitchManager against a local drops server or a closed port and checks which costumes reach
 * CostumeManager's shared set. Each test first points TWITCH_API_BASE_URL at a newly chosen
 * loopback port and empties that set, because both are process-wide state.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Undying;
using Undying.Costumes;
using Xunit;

public class TwitchManagerTests
{
    private static string PointApiAtFreePort()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var baseUrl = $"http://127.0.0.1:{((IPEndPoint)socket.LocalEndpoint).Port}/helix";
        // The port is released again, so requests to it are refused unless a server is started
        // there.
        socket.Stop();
        Environment.SetEnvironmentVariable("TWITCH_API_BASE_URL", baseUrl);
        CostumeManager.AdditionalUnlockedCostumes.Clear();
        return baseUrl;
    }

    [Fact]
    public void StartBringsUpOneManagerAndLogsAFailedRequest()
    {
        PointApiAtFreePort();
        var errors = new StringWriter();
        Console.SetError(errors);
        UnityEngine.Player.Main();
        var first = TwitchManager.Instance;
        UnityEngine.Player.Main();
        // Running Main a second time must replace Instance rather than keep the first one.
        Assert.NotSame(first, TwitchManager.Instance);
        Assert.Contains("Connection refused", errors.ToString());
        Assert.Empty(CostumeManager.AdditionalUnlockedCostumes);
    }

    [Fact]
    public void DropsUnlockOnlyTheCostume()
    {
        var baseUrl = PointApiAtFreePort();
        var drops = """[{"benefit_id":"Anling_012_Body","game_id":"513050"},{"benefit_id":"Other_Body","game_id":"513050"}]""";
        // Disposing the listener stops the server, so the fetch has to finish inside this block.
        using (TwitchApi.Server.Start(baseUrl + "/", drops))
        {
            TwitchManager.RuntimeInitialize();
        }
        Assert.Equal(new[] { "Anling_012_Body" }, CostumeManager.AdditionalUnlockedCostumes);
        Assert.True(TwitchManager.Instance.CheckTwitchReward("Anling_012_Body"));
        Assert.False(TwitchManager.Instance.CheckTwitchReward("Other_Body"));
    }
}
