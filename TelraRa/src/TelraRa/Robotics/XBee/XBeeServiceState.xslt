<?xml version="1.0" encoding="utf-8"?>
<!-- The state page: XBeeServiceState as the host writes it, turned into HTML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html"/>
  <xsl:template match="/XBeeServiceState">
    <html>
      <head><title>TelraRa XBeeService</title></head>
      <body>
        <h1>TelraRa XBeeService</h1>
        <table>
          <tr><th>Baud</th><td><xsl:value-of select="Baud"/></td></tr>
          <tr><th>ApiMode</th><td><xsl:value-of select="ApiMode"/></td></tr>
          <tr><th>SerialPort</th><td><xsl:value-of select="SerialPort"/></td></tr>
          <tr><th>IsConnected</th><td><xsl:value-of select="IsConnected"/></td></tr>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
