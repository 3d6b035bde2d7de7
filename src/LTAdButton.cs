/*
 * Shows a promoted game as a button or banner on this object, and only when DataController reports
 * that promotion is on. Awake wires the first child's Button to OnClick. For the types that show
 * an image, Awake also picks up the child's RawImage and optional Text and hides the child.
 * OnEnable then requests promotion data for adPos, keeps the first entry and starts a texture
 * download for it. TextureComplete receives the texture, reveals the child and logs the
 * impression. A click either invokes the entry's clickEvt with adPos or opens LTAdDetailUI.
 */
using GMGSDK;
using UnityEngine;
using UnityEngine.UI;

public class LTAdButton : MonoBehaviour, IDownTexture {
    [HowinInspectorLabel("测试icon")]
    [HowinInspectorBoxStart(true)]
    public string icon = "http://img.example/icon.png";

    [HowinInspectorLabel("测试TIle")]
    [HowinInspectorBoxEnd]
    public string title = "测试的应用";

    public string banner = "https://pic.example/banner.jpg";

    [HowinInspectorLabel("原生广告位置")]
    public LTAdPos adPos;

    public LTADButtonType adType;

    GameObject btnObj;
    RawImage   img;
    private GameShowData data;
    Text txt;

    // Use this for initialization
    void Awake() {
        // With promotion off, the whole object is deactivated and no listener or child lookup is
        // set up.
        if (!DataController.instance.IsPromotion) {
            gameObject.SetActive(false);
            return;
        }

        // The detail-opening type only wires the click. It keeps its child visible and never
        // downloads an image here.
        if (adType == LTADButtonType.按钮打开界面跳转) {
            btnObj = transform.GetChild(0).gameObject;
            Button btn = btnObj.GetComponent<Button>();
            btn.onClick.AddListener(OnClick);
            gameObject.SetActive(true);
        }
        else {
            // An image type with no child has nothing to show, and GetChild(0) would throw, so the
            // object is hidden instead.
            if (transform.childCount == 0) {
                gameObject.SetActive(false);
                return;
            }

            btnObj = transform.GetChild(0).gameObject;
            Button btn = btnObj.GetComponent<Button>();
            btn.onClick.AddListener(OnClick);
            img = btnObj.GetComponent<RawImage>();
            // The title Text is optional: it is only looked up when the button child has a child
            // of its own.
            if (btnObj.transform.childCount > 0) {
                txt = btnObj.transform.GetChild(0).GetComponent<Text>();
            }

            // The child stays hidden until TextureComplete has an image to put on it.
            btnObj.SetActive(false);
        }
    }

    void OnClick() {
        switch (adType) {
            case LTADButtonType.按钮跳转:
            case LTADButtonType.Banner:
                HowinLog.Log("LTAD OnClick");
                // clickEvt comes from the promotion data, so nothing happens when that entry has
                // no handler.
                if (data.clickEvt != null) {
                    data.clickEvt((int)adPos);
                }

                break;
            case LTADButtonType.按钮打开界面跳转:
                // The detail panel is opened only when the payment SDK reports a connection,
                // otherwise an alert tip is shown.
                if (PaymentManager.instance.paymentSdk.isHaveInternet) {
                    LTAdDetailUI.Show(adPos, data);
                }
                else {
                    UIManager.instance.showAlertTip("请检查网络连接！");
                }

                break;
            default:
                break;
        }
    }

    void OnEnable() {
        // The detail-opening type skips fetching, so only image types request data each time they
        // are enabled.
        if (adType == LTADButtonType.按钮打开界面跳转) return;

        // The previous ad is hidden on every enable, so an old image isn't shown while new data
        // loads.
        btnObj.SetActive(false);


        GMGSDK.GMGSDK.GetGamePromotionData(true, (int)adPos, datas => {
            // In the editor, the callback ignores the returned list and builds test data from the
            // inspector fields banner, icon and title.
            if (Application.isEditor) //编辑器下测试数据
            {
                data = new GameShowData();
                data.banner = banner;
                data.icon = icon;
                data.title = title;

                StartDownImg(adType);
                return;
            }

            // Only the first entry is used. A null or empty list leaves the child hidden.
            if (datas != null && datas.Count > 0) {
                data = datas[0];
                if (img != null) {
                    StartDownImg(adType);
                }
            }
        });
    }

    /// <summary>
    /// Chooses the URL by type: Banner downloads data.banner, both button types download data.icon.
    /// An empty URL skips the download, so the child stays hidden.
    /// </summary>
    void StartDownImg(LTADButtonType _type) {
        switch (_type) {
            case LTADButtonType.Banner:
                if (string.IsNullOrEmpty(data.banner)) break;
                TextureTool.DownTexture(data.banner, this);
                break;
            case LTADButtonType.按钮跳转:
            case LTADButtonType.按钮打开界面跳转:
                if (string.IsNullOrEmpty(data.icon)) break;
                TextureTool.DownTexture(data.icon, this);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reports isActiveAndEnabled, so whoever holds this receiver can tell whether the component is
    /// still enabled on an active object.
    /// </summary>
    public bool IsActive() {
        return isActiveAndEnabled;
    }


    /// <summary>
    /// A null texture leaves the ad hidden. Otherwise the image and the title are applied, with a
    /// null title shown as empty text. The child is then revealed, and only after that is the
    /// impression log sent for adPos and the entry's id.
    /// </summary>
    public void TextureComplete(string url, Texture2D texture) {
        if (texture == null) return;
        if (img != null) {
            img.texture = texture;
        }

        if (txt != null) {
            txt.text = string.IsNullOrEmpty(data.title) ? "" : data.title;
        }

        btnObj.SetActive(true);
        GMGSDK.GMGSDK.SendGamePromotionLog((int)adPos, data.id);
    }
}
