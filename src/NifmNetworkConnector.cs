/*
 * Requests a network connection through nn.nifm when none is available and lets a coroutine wait
 * for that request to settle. The constructor starts Submit on the given MonoBehaviour, and Waiter
 * keeps waiting until Submit clears the waiting flag. Dispose cancels the request only if Submit
 * made one.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using nn.nifm;
using UnityEngine;

public class NifmNetworkConnector : IDisposable
{
    private bool needsCancelLater = false;
    private bool waiting = true;
    private NifmNetworkConnector.Waiter waiter; //すべての状況に応じて待っているインスタンス。あなたはそれにWaitForConnection（*）を呼び出すことによってアクセスすることができます

    public NifmNetworkConnector(UnityEngine.MonoBehaviour gameobj)
    {
        //このインスタンスを生成する時点での状況を反映する待ち人を設定します
        this.waiter = new NifmNetworkConnector.Waiter(this);

        //後で追加を行うか、必要に応じて監視を待ちます
        gameobj.StartCoroutine(Submit());
    }

    private IEnumerator Submit()
    {
        //もしネットワークが開いていない、ただし、とりあえずやってみることは必須です
        if (!(nn.nifm.Nifm.IsNetworkAvailable()))
        {
            nn.nifm.Nifm.SubmitNetworkRequest();

            // Checked at the end of each frame; the wait ends once the request is no longer on
            // hold, and availability is not checked again here.
            while (nn.nifm.Nifm.IsNetworkRequestOnHold())
            {
                yield return new UnityEngine.WaitForEndOfFrame();
            }

            needsCancelLater = true;
        }

        waiting = false;
    }

    public NifmNetworkConnector.Waiter WaitForConnection()
    {
        return this.waiter;
    }

    public void Dispose()
    {
        if (needsCancelLater)
        {
            nn.nifm.Nifm.CancelNetworkRequest();
        }
    }

    public class Waiter : UnityEngine.CustomYieldInstruction
    {
        NifmNetworkConnector connector;
        public Waiter(NifmNetworkConnector conn)
        {
            this.connector = conn;
        }

        public override bool keepWaiting
        {
            get { return this.connector.waiting; }
        }
    }
}
