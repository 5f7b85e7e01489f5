/*
 * Wraps a lobby slot: its own Image colour and the Player row on the child named PlayerListItem,
 * through which isOpen and kick work.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.NetworkScripts
{
    public class PlayerSlot : MonoBehaviour
    {
        public Player getPlayer(){
            return transform.FindChild("PlayerListItem").GetComponent<Player>();
        }
        
        public void changeColor(Color color){
            GetComponent<Image>().color = color;
        }
        
        public Color getColor(){
            return GetComponent<Image>().color;
        }
        
        public bool isOpen(){
            return transform.FindChild("PlayerListItem").GetComponent<Player>().isOpen();
        }

        /// <summary>
        /// Kicking only resets the row to open.
        /// </summary>
        public void kick(){
            getPlayer().clear();
        }
    }
}
