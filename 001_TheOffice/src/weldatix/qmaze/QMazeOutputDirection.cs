/*
 * Lists serializable maze exit directions, with N to W numbered 0 through 3.
 */
using UnityEngine;
using weldatix.qmaze;
using System;

namespace weldatix.qmaze {
    [Serializable]
    public enum QMazeOutputDirection {
        /// <summary>
        /// Gets 4, leaving the compass directions on 0 to 3.
        /// </summary>
        NotSpecified = 4,
        N = 0,
        E = 1,
        S = 2,
        W = 3,
    }
}
