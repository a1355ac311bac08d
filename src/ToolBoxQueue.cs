/*
 * A bounded blocking FIFO shared between threads. Put waits while the list holds capacity items,
 * and Poll waits while it is empty, both under one lock object. Each successful call pulses all
 * waiters so that blocked producers and consumers recheck their condition.
 */
using System;
using System.Collections.Generic;

namespace MineRel
{
    /// <summary>
    /// マルチスレッドから将来参照予定のオブジェクトを格納するキューのクラス
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ToolBoxQueue<T>
    {
        readonly int capacity;
        readonly List<T> queue = new List<T>();
        readonly object locker = new object();

        // コンストラクタでは、キューの最大容量を設定する
        public ToolBoxQueue(int capacity)
        {
            this.capacity = capacity;
        }

        // キューへの登録
        public void Put(T data)
        {
            lock (locker)
            {
                // A while, not an if, rechecks the count after each wake, because PulseAll wakes
                // every waiter and another may take the space first.
                while (queue.Count >= capacity)
                {
                    System.Threading.Monitor.Wait(locker); // 最大容量に達した場合はキューが空くのを待つ
                }

                queue.Add(data);
                System.Threading.Monitor.PulseAll(locker); // 待っているタスクに空きが出たことを通知する。
            }
        }

        /// <summary>
        /// キューの取得
        /// 取得するデータがない場合、新しいデータがくるまで無限に待つ
        /// </summary>
        /// <returns></returns>
        public T Poll()
        {
            lock (locker)
            {
                while (queue.Count <= 0)
                {
                    System.Threading.Monitor.Wait(locker); // 取り出すデータが無いときは、キューが入ってくるのを待つ
                }

                // Items leave from the front, so they come out in Put order.
                T data = queue[0];
                queue.RemoveAt(0);
                System.Threading.Monitor.PulseAll(locker); // 待ちを設定しているタスクに安全になったことを通知する。
                return data;
            }
        }

        public int GetWaitQueueCount()
        {
            return queue.Count;
        }
    }

}
