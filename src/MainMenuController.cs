using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Opened by the home page button.
    /// </summary>
    public string URL = "https://www.studio.example/";
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void ActionOpenHomePage()
    {
        Application.OpenURL(URL);
    }
    public void ActionQuit()
    {
        Application.Quit();
    }
    public void LoadLevel(int id)
    {
        // Uses the build index from the build settings.
        SceneManager.LoadScene(id);
    }
}
