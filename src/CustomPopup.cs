/*
 * Pauses the game while the player enters a name and then picks a character. btnOK resumes time
 * and starts the game with the chosen model and the typed name.
 */
using UnityEngine;

public class CustomPopup : Popup
{
    GameScene gameScene;
    [SerializeField]
    GameObject goName;
    [SerializeField]
    GameObject goChar;
    [SerializeField]
    UIInput ipName;

    public override void Init()
    {
        base.Init();
        Time.timeScale = 0;
    }
    public void Init(GameScene _gameScene)
    {
        gameScene = _gameScene;
        Init();
    }

    public void btnNext()
    {
        goName.SetActive(false);
        goChar.SetActive(true);
    }

    public void btnOK(Transform model)
    {
        Time.timeScale = 1;
        gameScene.InitGame(model, ipName.value);
        Close();
    }
}
