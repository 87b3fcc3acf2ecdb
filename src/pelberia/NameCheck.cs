/*
 * Returns a nickname not used by another player's PhotonView under "Dummies". On each clash it
 * appends "1" and checks again: "Pel" taken gives "Pel1", then "Pel11" if that is taken too.
 */
using UnityEngine;
using Photon.Pun;

namespace pelberia
{
    public static class NameCheck
    {
        public static string IsThisTaken(string name)
        {
            foreach (PhotonView lot in GameObject.FindWithTag("Dummies").GetComponentsInChildren<PhotonView>())
            {
                // The local player's own views are skipped, so a name never clashes with itself.
                if(!lot.IsMine && lot.Owner.NickName == name)
                {
                    name += "1";
                    return IsThisTaken(name);
                }
            }
            return name;
        }
    }
}
