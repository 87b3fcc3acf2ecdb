/*
 * Runs the betting table. StartTable clears old coins, seeds both pots with 500 and has the master
 * choose the winning side for all clients. While betting is open the local player bets 250 gold on
 * A with Jump or on B with Duck; bets reach every client's pots and spawn coins. After
 * CloseBetting the tipper turns to the winning side, and EndTable pays the local player their
 * share and allows one pawn roll.
 */
using System.Collections.Generic;
using Photon.Pun;
using Rewired;
using UnityEngine;
using static pelberia.Online;

public class TableControl : MonoBehaviour
{
    public PhotonView PV;
    public PartyControl Party;
    public Transform TableTarget;
    public Transform[] PlayerPlaces;
    public Transform[] Dots;
    public bool CanRoll;
    Player rewiredPlayer;
    public float APot;
    public float BPot;
    public float PlayerAPot;
    public float PlayerBPot;
    bool aorb;

    private void Awake()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    public void StartTable()
    {
        foreach (GameObject coin in coinList)
        {
            Destroy(coin);
        }

        canBet = true;
        // A roll left unused at the last table closes: each table starts with betting only.
        CanRoll = false;
        APot = 0;
        BPot = 0;
        PlayerAPot = 0;
        PlayerBPot = 0;
        // Run locally on each client, since every client starts the table; these 500 seeds are why
        // EndTable subtracts 500.
        RPCAddToPot(500, true);
        RPCAddToPot(500, false);

        if (PhotonNetwork.IsMasterClient)
        {
            // A roll over 5 picks A, so A and B are about equally likely.
            float roll = Random.Range(0f, 10f);
            bool aWins = false;
            if (roll > 5)
                aWins = true;

            // RpcTarget.All includes the master, so its aorb is set through the same RPC.
            PV.RPC(nameof(RPCAorB), RpcTarget.All, aWins);
        }

        Tipper.rotation = Quaternion.LookRotation(Vector3.up, Vector3.up);
    }

    [PunRPC]
    void RPCAorB(bool a)
    {
        aorb = a;
    }

    float timer;

    public void ActiveTableThings()
    {
        if (canBet)
        {
            aorbBetting();
        }
        else
        {
            timer += Time.deltaTime;
            // Two seconds after betting closes the tipper swings toward the winning tip; at 2.25
            // seconds canEnd lets EndTable run once.
            if (timer > 2)
            {
                var winningTip = TipA;
                if (aorb == false)
                    winningTip = TipB;
                var targetRot = Quaternion.LookRotation(winningTip.position - Tipper.position,
                    Vector3.up);
                var lerpTipper = 1f - Mathf.Exp(-30 * Time.deltaTime);
                Tipper.rotation = Quaternion.Lerp(Tipper.rotation, targetRot, lerpTipper);
            }
            if(timer > 2.25f && canEnd)
            {
                canEnd = false;
                EndTable(aorb);
            }
        }
    }

    bool canBet;
    bool canEnd;

    public void CloseBetting()
    {
        if (canBet == false)
            return;

        canBet = false;
        canEnd = true;
        timer = 0;
    }

    void aorbBetting()
    {
        if (Party.WitchMove.DummyWitch == null)
            return;
        DummyWitch localDummyWitch = Party.WitchMove.DummyWitch;
        // A bet costs 250, so a dummy with less gold cannot bet.
        if (localDummyWitch.Gold < 250)
            return;

        bool ba = rewiredPlayer.GetButtonDown("Jump");
        bool bb = rewiredPlayer.GetButtonDown("Duck");

        if (ba)
            MakeBet(localDummyWitch, true);
        if (bb)
            MakeBet(localDummyWitch, false);
    }

    void MakeBet(DummyWitch dum, bool a)
    {
        float amt = 250;
        dum.Gold -= amt;

        // Other clients add to their pots by RPC; only this client's PlayerAPot or PlayerBPot
        // records the bet.
        PV.RPC(nameof(RPCAddToPot), RpcTarget.Others, amt, a);
        RPCAddToPot(amt, a);
        if (a)
            PlayerAPot += amt;
        else PlayerBPot += amt;
    }

    [PunRPC]
    void RPCAddToPot(float amt, bool a)
    {
        // Coins spawn one unit above the chosen tip, scattered within 0.69 units.
        Vector3 vRn = Random.insideUnitSphere * 0.69f;
        Vector3 apply = TipA.position;
        if (a)
        {
            APot += amt;
        }
        else
        {
            BPot += amt;
            apply = TipB.position;
        }

        apply += vRn + Vector3.up;
        var coin = Instantiate(GoldCoins, apply, Random.rotation);
        coinList.Add(coin);
    }

    private List<GameObject> coinList = new List<GameObject>();

    void EndTable(bool a)
    {
        float total = APot + BPot;
        // The player's share of bets on each side, with the 500 seed removed and 2 added. Betting
        // 250 on A alone gives APot 750 and pa = 250 / 252, about 0.99; with BPot 500 the total is
        // 1250, so an A win pays about 1240. A side the player did not bet on gives 0.
        float pa = PlayerAPot / (APot - 500 + 2);
        float pb = PlayerBPot / (BPot - 500 + 2);
        float winamt = 0;
        float per = 0;

        if (a)
        {
            winamt = total * pa;
            per = pa;
        }
        else
        {
            winamt = total * pb;
            per = pb;
        }

        Things.LocalChat((per * 100).ToString("F0") + "%");
        Things.LocalChat(winamt.ToString("F0"));
        // Once paid out, each player may roll their pawn once.
        CanRoll = true;

        // Without a local DummyWitch the payout is only logged.
        if (Party.WitchMove.DummyWitch == null)
            return;

        Party.WitchMove.DummyWitch.Gold += winamt;
    }

    public void Winner(float winamt, string winnername)
    {
        Party.Winner(winamt, winnername);
    }

    public Transform Tipper;
    public Transform TipA;
    public Transform TipB;

    public GameObject GoldCoins;
}
