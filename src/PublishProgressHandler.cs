/*
 * Each frame, shows the shared upload progress fraction as a whole percentage; for example, 0.456
 * becomes "46 %".
 */
using UnityEngine;
using UnityEngine.UI;

public class PublishProgressHandler : MonoBehaviour
{
    [SerializeField] Text textProgress;

    void Update()
    {
        textProgress.text = (StaticData.uploadProgress * 100).ToString("f0") + " %";
    }
}
