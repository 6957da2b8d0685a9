/*
 * Implementers advance by an elapsed time that Update receives as a float.
 */
namespace Life.Controller{
	public interface IUpdateable{
		void Update(float deltaTime);
	}
}
