/*
 * Declares generic delegate shapes for weight and action callbacks, and a behaviour node that
 * holds these callbacks, its child list and its start and final actions as settable properties.
 * Nodes are plain data, and callers fill them in through the setters.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
    public delegate T WeightFunc<A, T>(A a);
    public delegate T WeightFunc<A, B, T>(A a, B b);
    public delegate R ActionFunc<A, R>(A a);
    public delegate R ActionFunc<A, B, R>(A a, B b);

    public class BehaviourNode
    {
        public string Name { get; set; }
        public bool Adjustable { get; set; }
        public bool Uninterruptible { get; set; }
        public WeightFunc<Context, WeightResult> Weight { get; set; }
        public WeightFunc<Context, float> Urgency { get; set; }
        public WeightFunc<Context, BehaviourNode> Selector { get; set; }
        public Func<BehaviourNode[]> Children { get; set; }
        public ActionFunc<Context, WeightResult, IEnumerator> Action { get; set; }
        public PlayerAction.ImmediateActionArgs StartAction { get; set; }
        public PlayerAction.ImmediateAction FinalAction { get; set; }

        public BehaviourNode()
        {
            Children = null;
            StartAction = null;
            FinalAction = null;
        }

        /// <summary>
        /// Nulls every reference property so the node keeps no delegates or name alive. Adjustable
        /// and Uninterruptible keep their values.
        /// </summary>
        public void Release()
        {
            Name = null;
            Weight = null;
            Urgency = null;
            Selector = null;
            Children = null;
            Action = null;
            StartAction = null;
            FinalAction = null;
        }
    }
}
