/*
 * Routes input to Game: Space, Return or a click on this UI element asks for a clean. Once the
 * game is lost, Space, Return or a left mouse press reloads the active scene instead, and clicks
 * still reach clean, which returns early.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class Clean : MonoBehaviour, IPointerClickHandler
{
    public Game game;

    void Start()
    {

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
        {
            if (game.losed)
            {
                Scene scene = SceneManager.GetActiveScene();
                SceneManager.LoadScene(scene.name);
            }
            else
            {
                game.clean();
            }
        }

        if (game.losed && Input.GetMouseButtonDown(0))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        game.clean();
    }
}
