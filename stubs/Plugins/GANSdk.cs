// Stands in for the GAN SDK's event interface (the game's GANSdkPlugin implements it).
public interface IGANSdkEvents { }
