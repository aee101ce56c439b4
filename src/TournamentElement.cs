/*
 * Fills one rule row. SetData copies a rule's id, header, description and image URL, then shows
 * the texts. When an image URL is present, it loads a PNG cached on disk under the rule's id into
 * the row's Image. TournamentRule calls setImage again after an image download so the row picks up
 * the file once it exists.
 */
using NordaVel.Data;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using UnityEngine;
using UnityEngine.UI;

public class TournamentElement : MonoBehaviour
{
    public Text headingText;
    public Text descriptionText;
    public Image image;


    string imgUrl;
    string header;
    string description;
    string contentId;


    public void SetData(RuleStruct rule)
    {
        contentId = rule.id;
        imgUrl = rule.imgUrl;
        header = rule.header;
        description = rule.description;

        updateUi();
    }

    void updateUi()
    {
        headingText.text = header;
        descriptionText.text = description;
        if (!string.IsNullOrEmpty(imgUrl))
        {
            setImage();
        }
        // The row is activated even when no image is loaded.
        this.gameObject.SetActive(true);
    }


    public void setImage()
    {

        string filePath = string.Empty;
        // The path is AppData.TOURNAMENT_RULE, then a double slash, then the content id and
        // ".png". A missing file leaves the image as it was.
        filePath = AppData.TOURNAMENT_RULE + "//" + contentId + ".png";
        if (System.IO.File.Exists(filePath))
        {
            byte[] data = System.IO.File.ReadAllBytes(filePath);
            Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            tex.LoadImage(data); //..this will auto-resize the texture dimensions.
            ApplySprite(tex);

        }
    }

    void ApplySprite(Texture2D tex)
    {
        // The sprite covers the whole loaded texture and has a centred pivot.
        Sprite sprite_ = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        if (sprite_ != null)
        {
            image.sprite = sprite_;
            image.gameObject.SetActive(true);
        }
    }



}
