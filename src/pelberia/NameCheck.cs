using UnityEngine;

namespace pelberia
{
    public static class NameCheck
    {
        public static string IsThisTaken(string name)
        {
            foreach (Photon.Pun.PhotonView lot in GameObject.FindWithTag("Dummies").GetComponentsInChildren<Photon.Pun.PhotonView>())
            {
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
