/*
 * Runs the game through a Runner and checks the status string that each Step returns. Signing in
 * shows the lobby, and hosting shows a six-character join code and spawns player 0. A second run
 * joins by that code, after clicking Client with an empty code and with a wrong one both leave it
 * in the lobby. Deathmatch and team deathmatch give players their teams and colours as others
 * join, and the scoreboard gets a row for each player. Hosting, Local and Player are helpers
 * shared by these tests.
 */
using System;
using System.IO;
using System.Linq;
using Unity.Netcode;
using Xunit;
using static MenuTests;
using Object = UnityEngine.Object;

public class GameTests
{
    // A game run that has signed in, clicked the words given (Teams, then Host) and run the frames
    // that the gun takes to be ready to fire.
    public static Runner Hosting(string clicks = "Host")
    {
        var game = new Runner("game");
        game.Step("");
        foreach (var name in clicks.Split(' ')) game.Step("click:" + name);
        game.Step("x12");
        return game;
    }

    /// <summary>
    /// First throws if no component of type T is owned by the local client. Player does the same
    /// when no Health has that owner id.
    /// </summary>
    public static T Local<T>() where T : NetworkBehaviour => Object.FindObjectsOfType<T>().First(c => c.IsOwner);
    public static Health Player(ulong id) => Object.FindObjectsOfType<Health>().First(h => h.OwnerClientId == id);

    [Fact]
    public void Lobby_shows_once_signed_in()
    {
        var game = new Runner("game");
        // Sign-in completes asynchronously, never inline, so the lobby appears only once a Step
        // has run.
        Assert.Contains("lobby=False", game.Status);
        Assert.Contains("lobby=True ingame=False", game.Step(""));
    }

    [Fact]
    public void Host_shows_the_join_code_and_spawns_the_players_handler()
    {
        var game = new Runner("game");
        game.Step("");
        string status = game.Step("click:Host");
        Assert.Matches("^lobby=False ingame=True code=[A-Z0-9]{6} ", status);
        // The host is client 0, and its player spawns at the player prefab's position.
        Assert.Contains("| player 0 at (0.00, 1.00, 0.00)", status);
        Assert.NotNull(NetworkHandler.singleton);
        Assert.Contains("mode=Deathmatch", game.Step(""));
    }

    [Fact]
    public void Join_by_the_code_of_a_hosting_run()
    {
        // The code comes from a separate hosting run. The relay keeps join codes in a file in the
        // temp folder, and that file is how this second Runner finds it.
        string code = Get(Hosting().Status, "code");
        var log = new StringWriter();
        var error = Console.Error;
        // The relay's "not found" message goes to Console.Error, so the error stream is captured
        // here. The finally block puts the real stream back for the other tests.
        Console.SetError(log);
        try
        {
            var game = new Runner("game");
            game.Step("");
            // An empty code is never matched by the relay, so the click leaves the run in the
            // lobby.
            Assert.Contains("lobby=True ingame=False code= ", game.Step("click:Client"));
            Assert.Contains("lobby=True ingame=False code= ", game.Step("type:NOCODE click:Client"));
            Assert.Contains("join code not found: 'NOCODE'", log.ToString());
            string status = game.Step($"type:{code} click:Client");
            Assert.Contains($"lobby=False ingame=True code={code} ", status);
            Assert.Contains("| player 1 at", status);
        }
        finally { Console.SetError(error); }
    }

    [Fact]
    public void Deathmatch_puts_everyone_in_team1_with_its_own_colour()
    {
        var game = Hosting();
        string status = game.Step("join:0,1,5 x2");
        Assert.Contains("mode=Deathmatch team1=[0,1] team2=[]", status);
        Assert.All(new[] { Player(0), Player(1) }, h => Assert.Equal(-1, h.teamID.Value));
        // Cutting the status at "player 1" makes Get read that player's colour rather than the
        // host's.
        Assert.NotEqual(Get(status, "colour"), Get(status.Substring(status.IndexOf("player 1")), "colour"));
    }

    [Fact]
    public void Team_deathmatch_fills_the_smaller_team()
    {
        // Host clicked twice before the relay answers: one handler a relay, each code logged once; the
        // second handler is a duplicate, destroyed.
        var game = new Runner("game");
        game.Step("");
        game.Step("click:Teams");
        var log = new StringWriter();
        var error = Console.Error;
        Console.SetError(log);
        try { game.Step("click:Host click:Host x12"); }
        finally { Console.SetError(error); }
        // Exactly one log line equals the code, so the second Host click did not log a code of its
        // own.
        Assert.Single(log.ToString().Split('\n'), line => line.Trim() == Get(game.Status, "code"));
        game.Step("join:0,1,5");
        // Worked fill: the host 0 goes to team1, and client 1 goes to the then-smaller team2. With
        // the teams tied at one each, client 2 goes to team1, giving [0,2] and [1].
        Assert.Contains("mode=Team_Deathmatch team1=[0,2] team2=[1]", game.Step("join:0,1,8"));
        foreach (ulong id in new ulong[] { 0, 1, 2 })
        {
            var h = Player(id);
            var c = h.GetComponentInChildren<UnityEngine.Renderer>().sharedMaterial.color;
            Assert.Equal(id == 1 ? 1 : 0, h.teamID.Value);
            // A teamID of 0 must give a reddish colour (r at least 0.7, b at most 0.5), and a
            // teamID of 1 a bluish one.
            Assert.True(h.teamID.Value == 0 ? c.r >= 0.7f && c.b <= 0.5f : c.b >= 0.7f && c.r <= 0.5f);
        }
    }

    [Fact]
    public void Scoreboard_shows_on_tab_with_a_row_per_player()
    {
        var game = Hosting();
        Assert.Contains("scoreboard=False rows=1", game.Step(""));
        Assert.Contains("scoreboard=True rows=1", game.Step("Tab"));
        game.Step("Tab join:0,1,5");
        // The row count follows the players: 1 for the host alone, 2 after a client joins.
        Assert.Contains("scoreboard=True rows=2", game.Step("Tab x2"));
    }
}
