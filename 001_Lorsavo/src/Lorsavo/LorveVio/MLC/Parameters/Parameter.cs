namespace Lorsavo.LorveVio.MLC.Parameters
{
    /// <summary>
    /// A named value of the model.
    /// </summary>
    public class Parameter : IParameter
    {
        public Parameter(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }

        public object Value { get; set; }
    }
}
