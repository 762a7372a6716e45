public interface IFood
{
    int Consume(int points);
}
