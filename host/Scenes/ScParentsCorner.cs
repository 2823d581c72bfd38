// The parents' corner: three tabbed pages in a window that scrolls by dragging, mail and web links, back to the title.
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.ParentsCorner;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScParentsCorner")]
        static void ParentsCorner()
        {
            Context();
            Camera();
            Systems();
            Obj("ScParentSCorner").Add<ScParentSCorner>();
            Quad("Background", null, 512, 384, 1024, 768, "Images/ParentsCorner/Background", 10);

            // The window catches the drags; the pages hang from the text root it scrolls, at y 0 when at the top.
            GameObject wind = Button("Wind", null, 512, 400, 860, 460, "Images/ParentsCorner/Window");
            wind.transform.localPosition = new Vector3(512, 400, 5);
            GameObject root = Obj("TextRoot");
            GameObject guide = ParentsPage("Guide", root.transform, "ParentsCorner.GuideText");
            GameObject privacy = ParentsPage("PrivacyPolicy", root.transform, "ParentsCorner.PrivacyText");
            GameObject credit = ParentsPage("Credit", root.transform, "ParentsCorner.CreditText");
            Button("Bt_PrivacyLink", privacy.transform, 512, 260, 260, 50, "Images/ParentsCorner/Link", "")
                .Add<Bt_PBHyperLien>(b => b.m_Lien = "http://edugame.example/privacy-policy")
                .GetComponentInChildren<TextMesh>().gameObject.Add<TextMeshLocalizer>(l => l.Key = "About.Privacy");
            wind.Add<Windows>(w => { w.m_TextRoot = root; w.Guide = guide; w.PrivacyPolicy = privacy; w.Credit = credit; });

            // The guide's tab is the one selected as the scene opens.
            Bt_PCTab tabGuide = ParentsTab("Bt_Guide", 300, "ParentsCorner.Guide", guide, root, true);
            Bt_PCTab tabPrivacy = ParentsTab("Bt_Privacy", 512, "ParentsCorner.Privacy", privacy, root, false);
            Bt_PCTab tabCredit = ParentsTab("Bt_Credit", 724, "ParentsCorner.Credit", credit, root, false);
            tabGuide.m_BtToLock1 = tabPrivacy; tabGuide.m_BtToLock2 = tabCredit;
            tabPrivacy.m_BtToLock1 = tabGuide; tabPrivacy.m_BtToLock2 = tabCredit;
            tabCredit.m_BtToLock1 = tabGuide; tabCredit.m_BtToLock2 = tabPrivacy;

            ParentsLink("Bt_PcMail", 250, "ParentsCorner.Mail").Add<Bt_PcMail>();
            ParentsLink("Bt_PcMailSupport", 400, "ParentsCorner.Support").Add<Bt_PcMailSupport>();
            ParentsLink("Bt_PcNewsletter", 550, "ParentsCorner.Newsletter").Add<Bt_PcNewsletter>();
            ParentsLink("Bt_PcTweeter", 700, "ParentsCorner.Tweet").Add<Bt_PcTweeter>();
            ParentsLink("Bt_PCFB", 850, "Share").Add<Bt_PCFB>();
            Button("Bt_PCBack", null, 70, 70, 100, 100, "Images/Buttons/Retour").Add<Bt_PCBack>();
        }

        /// <summary>A page of the window: a text whose translation key the page shows, wrapped to the window.</summary>
        static GameObject ParentsPage(string name, Transform root, string key)
        {
            GameObject page = Obj(name, root);
            Text(name + "Text", page.transform, 512, 560).gameObject.Add<TextMeshLocalizer>(l => { l.Key = key; l.NbrMaxCharPerLine = 60; });
            return page;
        }

        /// <summary>A tab along the top of the window, with its underline; an unselected tab is dimmed and its page hidden.</summary>
        static Bt_PCTab ParentsTab(string name, float x, string key, GameObject page, GameObject root, bool selected)
        {
            GameObject go = Button(name, null, x, 680, 200, 60, "Images/ParentsCorner/Tab", "");
            TextMesh label = go.GetComponentInChildren<TextMesh>();
            label.gameObject.Add<TextMeshLocalizer>(l => l.Key = key);
            label.color = new Color(1f, 1f, 1f, selected ? 1f : 0.5f);
            GameObject underline = Quad(name + "Souligne", null, x, 645, 180, 6, "Images/ParentsCorner/Souligne");
            underline.SetActive(selected);
            page.SetActive(selected);
            return go.Add<Bt_PCTab>(t => { t.m_TextToActive = page; t.m_TextRoot = root; t.m_TextBt = label.gameObject; t.m_Souligne = underline; });
        }

        /// <summary>A link button of the bottom row; it bounces when clicked.</summary>
        static GameObject ParentsLink(string name, float x, string key)
        {
            GameObject go = Button(name, null, x, 80, 130, 60, "Images/ParentsCorner/Link", "");
            go.GetComponentInChildren<TextMesh>().gameObject.Add<TextMeshLocalizer>(l => l.Key = key);
            go.Add<Bt_Effect>();
            return go;
        }
    }
}
