/*
 * Works in edit mode too: DestroyInEdit sets naturalDestroy and immediately destroys this
 * component's whole GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class DestroyerOfTheImmortals : MonoBehaviour
{
    bool naturalDestroy;
    void OnEnable()
    {

    }

    void DestroyInEdit(Scene scene, string path)
    {
        naturalDestroy = true;
        DestroyImmediate(gameObject);
    }

    void OnDisable()
    {

    }
}
