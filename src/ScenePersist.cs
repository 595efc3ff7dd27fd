using UnityEngine;

public class ScenePersist : MonoBehaviour
{
    [SerializeField] private int collectibleCount;

    // The scene's coins are counted once, when it starts.
    void Start()
    {
        collectibleCount = FindObjectsOfType<Coin>().Length;
    }

    public void DecrementCollectibleCount()
    {
        --collectibleCount;
    }
}
