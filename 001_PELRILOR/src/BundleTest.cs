/*
 * Runs an optional init coroutine, then an optional test coroutine between BundleStats Begin and
 * End so only the test is measured, then an optional cleanup, each step waiting for the previous
 * one to finish.
 */
using UnityEngine;
using System.Collections;

public class BundleTest : MonoBehaviour 
{
    public System.Func<IEnumerator> testFunc;
    public System.Func<IEnumerator> initFunc;
    public System.Func<IEnumerator> cleanupFunc;
    public BundleStats stats;

    public IEnumerator Perform()
    {
        if(initFunc != null)
        {
            yield return StartCoroutine(initFunc());
        }

        stats = GetComponent<BundleStats>();
        stats.Begin();
        if(testFunc != null)
        {
            yield return StartCoroutine(testFunc());
        }
        stats.End();

        if(cleanupFunc != null)
        {
            yield return StartCoroutine(cleanupFunc());
        }
    }
}
