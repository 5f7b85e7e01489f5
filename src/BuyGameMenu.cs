/*
 * Menu panel that returns to backMenu, by showing it and hiding its own object, when Escape is
 * pressed or Back is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BuyGameMenu : MonoBehaviour {

    public GameObject backMenu;

	public GameObject UnlockButton;
	public Text StatusText;

    private void OnEnable() {
       
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Back();
        }
    }

    public void Back() {
        // The target menu is shown before this one is hidden.
        backMenu.SetActive(true);
        gameObject.SetActive(false);
    }

	public void BuyGame()
	{
		Debug.LogError("Store popup not implemented");
	}
}
