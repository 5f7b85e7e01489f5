/*
 * Drives one lobby row whose state lives in its child UI objects: the PlayerName text, the
 * PlayerReady toggle, the PlayerAvatar image and the MoveUp, MoveDown and Kick buttons, each found
 * by name on every call. The name text doubles as the slot state, since the literal "open" marks
 * an empty row for isOpen, init and clear. init fills a row and decides which controls show and
 * respond, and clear turns it back into an open row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Brimerel.NetworkScripts
{
public class Player : MonoBehaviour
{
    /// <summary>
    /// Compared with Network.player in init to find the server's own row.
    /// </summary>
    public NetworkPlayer player;


    private string id;
    public string ID{
        set{
            id = value;
        }
        get{
            return id;
        }
    }
    /// <summary>
    /// Marks a computer-controlled entry, whose Kick button stays usable on the server even when
    /// the row matches the server's own player; clear resets it to false.
    /// </summary>
    public bool isKI;
    public bool isReady()
    {
        return transform.FindChild("PlayerReady").GetComponent<Toggle>().isOn;
    }
    
    public void setReady(bool ready)
    {
        transform.FindChild("PlayerReady").GetComponent<Toggle>().isOn = ready;
    }
    
    public string getName()
    {
        return transform.FindChild("PlayerName").GetComponent<Text>().text;
    }
    
    public void setName(string name)
    {
        transform.FindChild("PlayerName").GetComponent<Text>().text = name;
    }

    public void setAvatar(Sprite avatar)
    {
        transform.FindChild("PlayerAvatar").GetComponent<Image>().sprite = avatar; 
    }

    public bool isOpen(){
        return transform.FindChild("PlayerName").GetComponent<Text>().text == "open";
    }

    /// <summary>
    /// The ready toggle is clickable only when my is true. Any name but "open" shows the ready
    /// toggle, avatar and three buttons, and "open" hides them.
    /// </summary>
    public void init(string name, Sprite avatar, bool my){
        setName(name);
        setAvatar(avatar);
        transform.FindChild("PlayerReady").GetComponent<Toggle>().interactable = my;

        if(!name.Equals("open")){
            transform.FindChild("PlayerReady").gameObject.SetActive(true);
            transform.FindChild("MoveUp").gameObject.SetActive(true);
            transform.FindChild("PlayerAvatar").gameObject.SetActive(true);
            transform.FindChild("MoveDown").gameObject.SetActive(true);
            transform.FindChild("Kick").gameObject.SetActive(true);
        }else{
            transform.FindChild("PlayerReady").gameObject.SetActive(false);
            transform.FindChild("MoveUp").gameObject.SetActive(false);
            transform.FindChild("PlayerAvatar").gameObject.SetActive(false);
            transform.FindChild("MoveDown").gameObject.SetActive(false);
            transform.FindChild("Kick").gameObject.SetActive(false);
        }

        // Button interactivity is set only on the server; on clients init leaves MoveUp, MoveDown
        // and Kick as they were.
        if(Network.isServer){
            if(!name.Equals("open")){
                transform.FindChild("MoveUp").GetComponent<Button>().interactable = true;
                transform.FindChild("MoveDown").GetComponent<Button>().interactable = true;
                transform.FindChild("Kick").GetComponent<Button>().interactable = true;
                // The server cannot kick its own row unless that row is a computer player.
                if(Network.player == player && !isKI){
                    transform.FindChild("Kick").GetComponent<Button>().interactable = false;
                }
            }else{
                transform.FindChild("MoveUp").GetComponent<Button>().interactable = false;
                transform.FindChild("MoveDown").GetComponent<Button>().interactable = false;
                transform.FindChild("Kick").GetComponent<Button>().interactable = true;

            }

        }
    }

    /// <summary>
    /// Produces the state init gives the name "open", plus ID "-1", an unticked ready toggle and no
    /// interactive button; the avatar sprite stays but is hidden.
    /// </summary>
    public void clear(){
        setName("open");
        ID = "-1";
        transform.FindChild("PlayerReady").GetComponent<Toggle>().interactable = false;
        transform.FindChild("PlayerReady").GetComponent<Toggle>().isOn = false;
        isKI = false;
        transform.FindChild("MoveUp").GetComponent<Button>().interactable = false;
        transform.FindChild("MoveDown").GetComponent<Button>().interactable = false;
        transform.FindChild("Kick").GetComponent<Button>().interactable = false;
        transform.FindChild("PlayerReady").gameObject.SetActive(false);
        transform.FindChild("MoveUp").gameObject.SetActive(false);
        transform.FindChild("PlayerAvatar").gameObject.SetActive(false);
        transform.FindChild("MoveDown").gameObject.SetActive(false);
        transform.FindChild("Kick").gameObject.SetActive(false);

    }
}
}
