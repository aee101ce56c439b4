/*
 * Animates a sprite-sheet atlas of uvX columns by uvY rows by pointing the texture offset and
 * scale at the cell numbered index. The target is a renderer, UI Image, RawImage or UITexture,
 * whichever is found first. Start gives a renderer or Image a new material instance, and Update
 * recomputes the cell every frame. setCardTexture and OnSelectRandomCard only change index.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteSheetScript : MonoBehaviour {
	public Material MatObj;
	private UnityEngine.UI.Image img;
	private UnityEngine.UI.RawImage rawImage;
	private UITexture sixCardTexture;
	public int uvX = 13;
	public int uvY = 5;
	public float fps = 24f;
	public int index = 1;

	#pragma warning disable NAV009
    void Start()
	#pragma warning restore NAV009
    {
		img = GetComponent<UnityEngine.UI.Image> ();
		rawImage = GetComponent<UnityEngine.UI.RawImage> ();
		sixCardTexture = GetComponent<UITexture> ();
		if (img != null) {
			img.sprite = null;
			Material Mat_ = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));

			MatObj = Resources.Load("UIMaterial") as Material;
			img.material = Object.Instantiate(MatObj) as Material;
			Mat_.CopyPropertiesFromMaterial (img.material);
			img.material = null;
			img.material = Mat_;
		} else if (GetComponent<Renderer> () != null) {// 卡片用
			Material Mat_ = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			if (MatObj == null) {
				MatObj = Resources.Load<Material> ("CardMaterial");
			}
			Renderer render = GetComponent<Renderer> ();
			render.sharedMaterial = Object.Instantiate(MatObj) as Material;
		} else {
		}
    }

	#pragma warning disable NAV009
    void Update()
	#pragma warning restore NAV009
    {
        Vector2 uvCount = new Vector2(1.0f / uvX, 1.0f / uvY);//计算图像的uv间隔

        // Cells are counted row by row from the top left, and v uses integer division to get the
        // row. With 13x5 and index 20, u = 7 and v = 1, so the offset is (7/13, 1 - 1/5 - 1/5) =
        // (0.538, 0.6).
        float u = index%uvX;
        float v = index / uvX;
        Vector2 offset = new Vector2(u*uvCount.x, 1.0f-uvCount.y-v*uvCount.y);
        // Only the first matching target is updated, in the order renderer, Image, RawImage,
        // UITexture.
        if (GetComponent<Renderer>() != null)
        {
			GetComponent<Renderer>().sharedMaterial.SetTextureOffset ("_MainTex", offset);//将材质图片的offset信息赋给shader
			GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", uvCount);//将材质图片的缩放信息赋给shader
        }else if (img != null){
			img.material.SetTextureOffset("_MainTex", offset);//将材质图片的offset信息赋给shader
			img.material.SetTextureScale("_MainTex", uvCount);//将材质图片的缩放信息赋给shader
		}else if (rawImage != null) {
			Rect uvRect_ = rawImage.uvRect;
			uvRect_.x = offset.x;
			uvRect_.y = offset.y;
			uvRect_.width = uvCount.x;
			uvRect_.height = uvCount.y;
			rawImage.uvRect = uvRect_;
		}else if (sixCardTexture != null) {
			Rect uvRect_ = sixCardTexture.uvRect;
			uvRect_.x = offset.x;
			uvRect_.y = offset.y;
			uvRect_.width = uvCount.x;
			uvRect_.height = uvCount.y;
			sixCardTexture.uvRect = uvRect_;
		}
    }

	public void setCardTexture(int i){
		// Shifts the number by 12 and stores it in index, and the next Update draws that cell.
		i += 12;
		
		Vector2 uvCount = new Vector2(1.0f / uvX, 1.0f / uvY);//计算图像的uv间隔
		
		float u = i%uvX;
		float v = i / uvX;
		Vector2 offset = new Vector2(u*uvCount.x, 1.0f-uvCount.y-v*uvCount.y);
		index = i;
	}
	
	public void reset(){
		// Restores the full texture, with no offset and unit scale, on the renderer's material, so
		// this object needs a Renderer.
		GetComponent<Renderer>().sharedMaterial.SetTextureOffset ("_MainTex", new Vector2 (0, 0));
		GetComponent<Renderer>().sharedMaterial.SetTextureScale ("_MainTex", new Vector2 (1, 1));
	}

	//卡片旋转中，现在的卡片切换成下一张卡片
	public void OnSelectRandomCard()
	{
		// Random.Range with int arguments excludes the maximum, so this picks 13 to 52.
		// setCardTexture then adds 12, which gives a cell from 25 to 64 of the 65 in a 13x5 sheet.
		index = Random.Range (13, 53);
		setCardTexture (index);
	}

	public void SelectNextCard(){
	}
}
