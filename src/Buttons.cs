/*
 * Handles UI buttons and toggles: opening the store listing, the in-game store, settings panels
 * and leaderboards, and switching the sound and vibration flags kept on GameControl. OnSkySelect
 * either buys or applies a skybox, depending on whether the button still shows a price, and saves
 * through SaveLoad after either change.
 */
using UnityEngine;
using UnityEngine.UI;
using TheNextFlow.UnityPlugins;

public class Buttons : MonoBehaviour
{
    public GameObject popUpWindow;
    public void OnPLayStoreButton()
    {
        Application.OpenURL("market://details?id=com.Melnonor.destroyit");
    }

    public void OnStoreButton()
    {
        GameControl.OpenCloseStore(true);
    }
    /// <param name="settings">O bien el SettingsPanel o el SettingsPanelGameStarter</param>
    public void OnSettingsButton(GameObject settings)
    {
        // The toggle at child 0 decides the state, and Open and Close are always set opposite to
        // each other.
        bool open = settings.transform.GetChild(0).GetComponent<Toggle>().isOn;//SettingsButton
        settings.GetComponent<Animator>().SetBool("Open", open);
        settings.GetComponent<Animator>().SetBool("Close", !open);
    }

    /// <param name="toggle">Soundtoggle</param>
    public void OnSoundsButton(Toggle toggle)
    {
        // The toggle is read inverted: when it is on, sound is muted by setting the global
        // listener volume to 0.
        if (!toggle.isOn)
        {
            AudioListener.volume = 1;
            GameControl.soundOn = true;
        }
        else
        {
            AudioListener.volume = 0;
            GameControl.soundOn = false;
        }
    }

    /// <summary>
    /// Cambia la variable segun el estado del Toggle
    /// </summary>
    /// <param name="toggle">Vibratetoggle</param>
    public void OnVibrationButton(Toggle toggle)
    {
        if (toggle.isOn)
        {
            GameControl.vibrationOn = true;
        }
        else
        {
            GameControl.vibrationOn = false;
        }
    }

    /// <summary>
    /// Funcion para interpretar el buton pulsado y realizar la opcion correspondiente
    /// </summary>
    /// <param name="button">El propio boton</param>
    public void OnSkySelect(GameObject button)
    {
        GameObject coinsImg = button.transform.GetChild(0).gameObject;
        GameObject doneImg = button.transform.GetChild(1).gameObject;

        // A visible price label means the sky is not owned yet. Buying only hides the label, so a
        // second press is needed to apply the sky.
        if (coinsImg.activeSelf)
        {
            // int.Parse throws if the label is not a plain integer. A price equal to the coin
            // count is accepted; for example, a price of 50 taken from 120 coins leaves 70.
            int price = int.Parse(coinsImg.GetComponent<Text>().text);
            if (price <= GameControl.coins)
            {
                GameControl.coins -= price;

                GameControl.OpenCloseStore(true);

                coinsImg.SetActive(false);

                // The index passed belongs to the object carrying this component, not to the
                // pressed button.
                GameControl.TranslateSkysData(gameObject.transform.GetSiblingIndex());

                SaveLoad.Save();
            }
            else
            {
                //Ventana informativa para indicar que no hay suficientes coins
                AndroidNativePopups.OpenAlertDialog("Insufficient Coins", "You need more coins to buy this", "Ok", null);
            }

        }
        else
        {
            // The previous selection is found by its stored name and its check mark is hidden. The
            // new skybox is then loaded by the button's name, and the environment lighting is
            // refreshed.
            GameObject.Find(GameControl.skySelected).transform.GetChild(1).gameObject.SetActive(false);
            RenderSettings.skybox = Resources.Load("Skybox/Materials/" + button.name, typeof(Material)) as Material;
            DynamicGI.UpdateEnvironment();
            doneImg.SetActive(true);
            GameControl.skySelected = button.name;

            SaveLoad.Save();
        }
    }

    public void OnStoreCloseButton()
    {
        GameControl.OpenCloseStore(false);
    }

    public void OnLeaderbeardsButton()
    {
        Social.ShowLeaderboardUI();
    }
}
