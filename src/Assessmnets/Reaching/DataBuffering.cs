/*
 * Pairs a list of BufferObject entries with an effective_size integer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assessmnets.Reaching
{
    public class DataBuffering{
        public List<BufferObject> data_buffer;
        public int effective_size;
    }
}
