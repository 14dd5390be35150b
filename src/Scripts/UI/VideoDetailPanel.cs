/*
 * Detail popup for one video: Open activates it and fills the thumbnail and five text fields.
 */
using UnityEngine;
using UnityEngine.UI;





public class VideoDetailPanel : MonoBehaviour
{
    public RawImage thumbnail;

    public Text videoName;

    public Text author;

    public Text introduction;

    public Text releaseTime;

    public Text copyright;

    private Vector3 InitPos;


    /// <summary>
    /// Every argument defaults to null, so fields not passed are overwritten with null.
    /// </summary>
    public void Open(string videoNameString=null,string authorString=null,string introductionString=null,string releaseTimeString=null,string copyrightString=null, Texture thumbnailT=null)
    {

        gameObject.SetActive(true);

        thumbnail.texture = thumbnailT;
        videoName.text = videoNameString;
        author.text = authorString;
        introduction.text = introductionString;
        releaseTime.text = releaseTimeString;
        copyright.text = copyrightString;
    }


}
