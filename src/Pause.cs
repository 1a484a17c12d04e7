/*
 * Runs the pause overlay. GameController activates it and calls onStart, which subscribes the
 * three buttons, plays the ShowPause tween and sets timeScale to 0. Resume and exit play
 * HidePause. onCompleteHide undoes onStart: it restores time, unsubscribes, re-enables the pause
 * button's collider and hides the overlay's parent. The sound button flips GameStatus.isSound and
 * its sprite.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Pause : MonoBehaviour {
    public tk2dUIItem resume, btnSound, btnExit;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        if(Input.GetKeyUp(KeyCode.Escape)){
            
        }
	}

    public void onStart(){
        resume.OnClick += onClickResume;
        btnSound.OnClick += onClickBtnSound;
        btnExit.OnClick += onClickExit;

        iTweenEvent.GetEvent(resume.gameObject, "ShowPause").Play();
        // A timeScale of 0 also halts WaitForSeconds and Invoke, so ball waves stop while paused.
        Time.timeScale = 0;
    }

    private void onClickResume()
    {
        iTweenEvent.GetEvent(resume.gameObject, "HidePause").Play();
    }

    private void onClickBtnSound(){
        Debug.Log("asdasd");
        if (GameStatus.isSound)
        {
            btnSound.transform.GetComponent<tk2dSprite>().SetSprite("sound_off");
            GameStatus.isSound = false;
        }
        else
        if (!GameStatus.isSound)
        {
            GameStatus.isSound = true;
            btnSound.transform.GetComponent<tk2dSprite>().SetSprite("sound_on");
        }
    }

    private void onClickExit(){
        iTweenEvent.GetEvent(resume.gameObject, "HidePause").Play();
        // timeScale survives scene loads, so it is reset before going to the menu.
        Time.timeScale = 1;

        UnityManager.GetActiveUnityManager.LoadSceneMute("Principal");
    }

    public void onCompleteHide(){
        Time.timeScale = 1;
        resume.OnClick -= onClickResume;
        btnSound.OnClick -= onClickBtnSound;
        btnExit.OnClick -= onClickExit;

        GameObject.Find("PauseBtn").gameObject.GetComponent<BoxCollider>().enabled = true;

        this.transform.parent.gameObject.SetActive(false);
    }

}
