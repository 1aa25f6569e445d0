/*
 * Pauses the game while it is shown and resumes it on close, and offers a restart or a quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameEndPopup : Popup
{
    public GameEndPopup() : base() { }
    public override void Init()
    {
        base.Init();
    }

    public override void Show()
    {
        base.Show();
        Time.timeScale = 0;
    }

    public override void Close()
    {
        base.Close();
        Time.timeScale = 1;
    }

    public void btnRestart()
    {
        Destroy(gameManager.bdFramework.gameObject);
        Destroy(gameManager.gameObject);
        // Time.timeScale survives scene loads, so it is reset here; otherwise the reloaded scene
        // would start frozen.
        Time.timeScale = 1;
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameScene");
    }

    public void btnExit()
    {
        Application.Quit();
    }
}
