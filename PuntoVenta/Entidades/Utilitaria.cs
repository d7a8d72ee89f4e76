namespace Entidades
{
    /// <summary>
    /// Par de valor y descripción para los elementos de los combos.
    /// </summary>
    public class Utilitaria<T>
    {
        public Utilitaria(T valor, string descripcion)
        {
            Valor = valor;
            Descripcion = descripcion;
        }

        public T Valor { get; }
        public string Descripcion { get; }
    }
}
