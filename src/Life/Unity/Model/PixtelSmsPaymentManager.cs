using System;
using System.Collections;
using Life.Unity.Model;
using UnityEngine;

/// <summary>
/// Follows one SMS transaction (UnityPixtelSmsPayment.CheckTransaction): asks UpdateCallback for
/// the state, again every PollSeconds while the transaction is only initiated, then reports the
/// final state to Callback once and removes its game object. InvokeCancel reports Canceled instead.
/// </summary>
public class PixtelSmsPaymentManager : MonoBehaviour
{
    private const float PollSeconds = 1f;

    public event Action<UnityPixtelSmsPayment.CheckState> Callback;

    public event Func<UnityPixtelSmsPayment.CheckState, UnityPixtelSmsPayment.CheckState> UpdateCallback;

    private void Start()
    {
        this.StartCoroutine(this.Poll());
    }

    private IEnumerator Poll()
    {
        UnityPixtelSmsPayment.CheckState state = UnityPixtelSmsPayment.CheckState.Undefined;
        while ((state = this.UpdateCallback(state)) == UnityPixtelSmsPayment.CheckState.Initiated)
        {
            yield return new WaitForSeconds(PollSeconds);
        }
        this.Finish(state);
    }

    public void InvokeCancel()
    {
        this.StopAllCoroutines();
        this.Finish(UnityPixtelSmsPayment.CheckState.Canceled);
    }

    private void Finish(UnityPixtelSmsPayment.CheckState state)
    {
        Action<UnityPixtelSmsPayment.CheckState> callback = this.Callback;
        this.Callback = null;
        if (null != callback) callback(state);
        Destroy(this.gameObject);
    }
}
