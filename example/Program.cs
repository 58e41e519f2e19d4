// The host's part: loads the scene, runs frames at 50 a second with a fixed seed, and plays as a
// user would: climbs, stands still until the view leaves the player behind, clicks restart, then
// climbs slowly, as fast as the view scrolls, until a mask hits, and exits.
using System.Collections.Generic;
using System.Linq;
using Alvitec.Example;
using UnityEngine;

const float FrameTime = 0.02f;
Random.InitState(7);
GameScene scene = GameScene.Build();
Rigidbody2D body = scene.Player.GetComponent<Rigidbody2D>();
int frame = 0;

System.Console.WriteLine("Climbing");
body.linearVelocity = new Vector2(0f, 4f);
Run(1000);

System.Console.WriteLine("Standing still");
body.linearVelocity = Vector2.zero;
UntilGameOver();
Run(50);

System.Console.WriteLine("Restart clicked");
scene.RestartButton.onClick.Invoke();
Show();
System.Console.WriteLine("Climbing slowly");
body.linearVelocity = new Vector2(0f, 1f);
UntilGameOver();
System.Console.WriteLine("Done");

void UntilGameOver()
{
    for (int i = 0; i < 3000 && !scene.GameOverPanel.activeSelf; i++) Run(1);
    System.Console.WriteLine($"GAME OVER screen | score {scene.FinalScoreText.text} | timeScale {Time.timeScale}");
}

void Run(int frames)
{
    for (int i = 0; i < frames; i++)
    {
        Engine.RunFrame(FrameTime);
        if (++frame % 50 == 0) Show();
    }
}

// What the screen would show.
void Show()
{
    IEnumerable<Transform> Active(Transform parent) =>
        Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.gameObject.activeSelf);
    string Positions(Transform parent) =>
        string.Join(" ", Active(parent).Select(t => $"({t.position.x:0.0},{t.position.y:0.0})"));

    System.Console.WriteLine(
        $"t {Time.time,5:0.0}s | player {scene.Player.transform.position.y,6:0.00}" +
        $" | camera {scene.FollowCamera.transform.position.y,6:0.00}" +
        $" view {scene.FollowCamera.GetBottomY():0.00} to {scene.FollowCamera.GetTopY():0.00}" +
        $" | score {scene.ScoreText.text} | platforms {Active(scene.Platforms.transform).Count()}" +
        $" | masks {Positions(scene.Masks.transform)} | background {Positions(scene.Background.transform)}" +
        (scene.GameOverPanel.activeSelf ? $" | GAME OVER {scene.FinalScoreText.text}" : ""));
}
