.data
# Cible d'exemple : programme qui tient lieu de celui qu'apporte l'utilisateur.
# variables
compteur: .mot 5 .global
limite: .octet -12
masque: .mot 0xFF
drapeaux: .octet 0b101
pi: .reel 3.14 .extern

.text
debut:
	# registre direct, immediat nombre et etiquette
	movb %r1, $5
	lea %r0, $compteur
	# direct etiquette et nombre
	movw %r2, limite
	jmp 100
	# indirect registre et nombre
	ld %r3, (%r1)
	st (0x10), %r3
	nop
	jmp debut
