using UnityEngine;
using UnityEngine.UI;

public class FillBar : MonoBehaviour
{
    [SerializeField] Image image_BG;
    [SerializeField] Image image_Fill;

    // Start is called before the first frame update
    void Start()
    {
        UpdateProgress(0);
    }

    public void UpdateProgress(float _value)
    {
        image_Fill.fillAmount = _value;
    }
}
