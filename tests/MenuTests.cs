/*
 * Runs the menu scene through a Runner and checks it mostly by parsing the status line with Get:
 * moving between menus by button, index and Escape, the camera gliding to each menu, the
 * background colour fading, the options screen filling in, quitting, and sorting menus by name.
 * PlayerTests also uses Get to read the status line.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one static world: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests
{
    // A value of the status line: a word, or a bracketed vector.
    public static string Get(string status, string key) => Regex.Match(status, " ?" + key + @"=(\w*\([^)]*\)|\S*)").Groups[1].Value;

    [Fact]
    public void Navigation_by_name_by_index_and_back()
    {
        var menu = new Runner("menu");
        Assert.Equal("Options", Get(menu.Step("click:Options"), "menu"));
        // Neither an unknown button name nor these index calls move the menu: the status still
        // reports Options.
        menu.Step("click:Nowhere");
        MainMenu_Controller.singleton.ChangeMenu(3);
        MainMenu_Controller.singleton.ChangeMenu(-1);
        Assert.Equal("Options", Get(menu.Step(""), "menu"));
        // Escape goes from Options back to Main and keeps Main when pressed there.
        Assert.Equal("Main", Get(menu.Step("Escape"), "menu"));
        menu.Step("");
        Assert.Equal("Main", Get(menu.Step("Escape"), "menu"));
        menu.Step("click:Play");
        Assert.Equal("Main", Get(menu.Step("click:Home"), "menu"));
    }

    [Fact]
    public void Camera_glides_to_the_menu()
    {
        var menu = new Runner("menu");
        var camera = Object.FindObjectsOfType<MainMenu_Camera>()[0].transform;
        menu.Step("click:Options");
        // After five frames the camera has covered at least a tenth of the distance but has not
        // arrived, so it moves gradually. By 200 frames it sits at (10, 1, -10) and faces yaw 90.
        float before = (camera.position - new Vector3(10, 1, -10)).magnitude;
        menu.Step("x5");
        Assert.InRange((camera.position - new Vector3(10, 1, -10)).magnitude, 0.1f, before * 0.9f);
        menu.Step("x200");
        Assert.Equal("(10.00, 1.00, -10.00)", Get(menu.Status, "camera"));
        Assert.Equal("(0.00, 90.00, 0.00)", Get(menu.Status, "rotation"));
    }

    [Fact]
    public void Background_fades_to_the_menu_colour()
    {
        var menu = new Runner("menu");
        // Five frames after Play the background has not yet reached the Play colour; by 200 frames
        // it has.
        string start = Get(menu.Step("click:Play x5"), "background");
        Assert.NotEqual("RGBA(0.60, 0.20, 0.20, 1.00)", start);
        Assert.Equal("RGBA(0.60, 0.20, 0.20, 1.00)", Get(menu.Step("x200"), "background"));
    }

    [Fact]
    public void Options_screen_shows_the_settings_a_frame_after_it_is_enabled()
    {
        var menu = new Runner("menu");
        // Before the first frame the key field is still empty; one step later the options text
        // shows every setting.
        Assert.Contains("key= popup=False", menu.Status);
        Assert.Contains("quality=- high - sensitivity=1.5 volume=80% key=Escape popup=False", menu.Step(""));
    }

    [Fact]
    public void Quit_ends_the_program()
    {
        var menu = new Runner("menu");
        // A plain frame does not end the program; only the Quit button does.
        menu.Step("");
        Assert.False(menu.Done);
        menu.Step("click:Quit");
        Assert.True(menu.Done);
    }

    [Fact]
    public void Menus_sort_by_name_whatever_the_case()
    {
        var menus = new List<Menu> { new Menu { name = "play" }, new Menu { name = "Options" }, new Menu { name = "main" } };
        // The comparer ignores case. An ordinal sort would put "Options" first, because capital
        // letters order before lowercase ones.
        menus.Sort(new MenuNameIComparer());
        Assert.Equal(new[] { "main", "Options", "play" }, menus.ConvertAll(m => m.name));
    }
}
