/*
 * Runs the full-screen promotion detail panel. The static Show opens the panel through UIManager
 * 500 above the current top panel, stores the position and data on the instance set in Awake, and
 * refreshes it. Refresh requests promotion data for that position again and replaces the passed
 * data with the first returned entry, or with inspector test data in the editor. It then downloads
 * the entry's img. TextureComplete fills the background and description and logs the impression.
 * Show uses instance right after ShowPanel, so the panel's Awake must already have run by then.
 */
using GMGSDK;
using UnityEngine;
using UnityEngine.UI;

public class LTAdDetailUI : MonoBehaviour, IDownTexture {
    public const string NAME = "PromotionDetailUI";

    public static LTAdDetailUI instance;

    public RawImage imgBG;
    public Text textDescribe;

    [HowinInspectorLabel("测试icon")]
    [HowinInspectorBoxStart(true)]
    public string img = "http://img.example/icon.png";

    [HowinInspectorLabel("测试TIle")]
    [HowinInspectorBoxEnd]
    public string title = "测试的应用";

    private GameShowData m_GameShowData;

    LTAdPos adPos;

    void Awake() {
        instance = this;
    }

    public static void Show(LTAdPos adPos, GameShowData _data) {
        UIManager.instance.ShowPanel(NAME, UIManager.instance.GetTopPanelZ() + 500);
        instance.m_GameShowData = _data;
        instance.adPos = adPos;
        instance.Refresh();
    }

    void Refresh() {
        GMGSDK.GMGSDK.GetGamePromotionData(true, (int)adPos, datas => {
            HowinLog.Log("LTAD GetDataCallback", datas);
            if (Application.isEditor) //编辑器下测试数据
            {
                // Editor test data carries only img and title. Its clickEvt is null, so
                // OnClickAdButton does nothing in the editor.
                m_GameShowData = new GameShowData();
                m_GameShowData.img = img;
                m_GameShowData.title = title;

                StartDownImg();
                return;
            }

            // A null or empty list keeps the data passed to Show, but no image is downloaded for
            // it.
            if (datas != null && datas.Count > 0) {
                m_GameShowData = datas[0];
                StartDownImg();
            }
        });
    }

    void StartDownImg() {
        // Without an image URL, TextureComplete never runs and the description and impression log
        // are skipped.
        if (string.IsNullOrEmpty(m_GameShowData.img)) return;
        TextureTool.DownTexture(m_GameShowData.img, this);
    }

    public void OnClose() {
        UIManager.instance.HidePanel(NAME, true);
    }

    public void OnClickAdButton() {
        HowinLog.Log("LTAD OnClick");
        // Both the data and its handler are checked, because Show may pass data that was never
        // filled.
        if (m_GameShowData != null && m_GameShowData.clickEvt != null) {
            m_GameShowData.clickEvt((int)adPos);
        }
    }

    public bool IsActive() {
        return isActiveAndEnabled;
    }

    public void TextureComplete(string url, Texture2D texture) {
        // A failed download leaves the previous background. The title is shown as empty text when
        // it is null or empty.
        if (texture == null) return;
        imgBG.texture = texture;
        if (textDescribe != null) {
            textDescribe.text = string.IsNullOrEmpty(m_GameShowData.title) ? "" : m_GameShowData.title;
        }

        GMGSDK.GMGSDK.SendGamePromotionLog((int)adPos, m_GameShowData.id);
    }
}
