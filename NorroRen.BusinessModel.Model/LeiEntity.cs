/*
 * Serializable id, name and type strings plus an integer order, with no behavior.
 */
namespace NorroRen.BusinessModel.Model
{
    using System;

    [Serializable]
    public class LeiEntity
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public int Order { get; set; }
    }
}
