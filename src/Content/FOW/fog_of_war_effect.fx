// Placeholder effect: lays the fog of war target over the scene, dark where no unit sees.
sampler FogSampler : register(s0);

float4 PixelMain(float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 seen = tex2D(FogSampler, texCoord);
    return float4(0, 0, 0, 1 - seen.r);
}

technique FogOfWar
{
    pass Pass0
    {
        PixelShader = compile ps_2_0 PixelMain();
    }
}
